/*
 * Pairs a group id with the ids of its member strokes; FromMessage fills it from the GroupId and
 * Strokes parameters of a received message and returns null for a null message.
 */
using System.Collections.Generic;
using TorneNex.Messages;

namespace TorneNex
{
    public class StrokeGroup
    {
        int _groupId;
        List<int> _strokeIds;

        public int Id
        {
            get { return _groupId; }
        }

        public List<int> Strokes
        {
            get { return _strokeIds; }
        }

        internal static StrokeGroup FromMessage(CommsMessage msg)
        {
            StrokeGroup grp = null;
            if (msg != null)
            {
                grp = new StrokeGroup();
                grp._groupId = msg.GetAsInt("GroupId");
                grp._strokeIds = msg.GetIntList("Strokes");
            }
            return grp;
        }

    }
}
