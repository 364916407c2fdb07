using System.Drawing;
using SBSDKComWrapperLib;
using SBSDKProxyCommon;

namespace SBSDKUtilities
{
    /// <summary>
    /// Immutable record of one contact sample: its state, timestamp and position.
    /// </summary>
    public class Contact
	{
		private _SBCSDK_CONTACT_STATE iState;
		private PointF point;
		private long timestamp;

        public _SBCSDK_CONTACT_STATE State
        {
            get { return iState; }
        }

        public PointF Point
        {
            get { return point; }
        }

        public long Timestamp
        {
            get { return timestamp; }
        }

		public Contact(_SBCSDK_CONTACT_STATE iState, long timestamp, float fX, float fY)
		{
			this.iState = iState;
			this.timestamp = timestamp;
			this.point = new PointF(fX, fY);
		}
	}
}
