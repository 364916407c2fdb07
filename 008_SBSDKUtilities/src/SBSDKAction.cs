/*
 * Holds one SBSDK input step, either a tool change carrying its XML or a contact carrying its
 * type, id and point, told apart by ActionType. Each constructor fills only the fields of its own
 * kind; the others keep their defaults (null, 0 or the first enum value).
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;
using VellaNia.Model;
using DraveZo;

namespace SBSDKUtilities
{
    class SBSDKAction
    {
        /// <summary>
        /// Default for contactId meaning no contact was given; in that case _contactId keeps its
        /// default of 0.
        /// </summary>
        private const int UNKNOWN = -1;

        private String _toolChangeXML;
        private InkPoint _inkPoint;
        private int _contactId;
        private int _boardId;
        private bool _bForceToolChange;
        private ContactType _contactType;
        private ActionType _actionType;

        public SBSDKAction(
            int boardId, 
            string toolChangeXml, 
            int contactId = UNKNOWN, 
            bool bForceToolChange = false)
        {
            _boardId = boardId;
            _actionType = ActionType.ToolChange;

            _toolChangeXML = toolChangeXml;
            _bForceToolChange = bForceToolChange;
            if (contactId != UNKNOWN)
            {
                _contactId = contactId;
            }
        }

        /// <summary>
        /// A contact action leaves the board id at 0, the tool XML null and ForceToolChange false.
        /// </summary>
        public SBSDKAction(ContactType contactType, int contactId, System.Windows.Point ptContact)
        {
            _contactId = contactId;
            _contactType = contactType;
            _actionType = ActionType.Contact;

            System.Windows.Point point = new System.Windows.Point(ptContact.X, ptContact.Y);
            _inkPoint = new InkPoint(point);
        }

        public String ToolXml
        {
            get { return _toolChangeXML; }
        }

        public ActionType ActionType
        {
            get { return _actionType; }
        }

        public ContactType ContactType
        {
            get { return _contactType; }
        }

        /// <summary>
        /// Needs _inkPoint, which only the contact constructor sets. The int casts truncate toward
        /// zero, so (12.7, -3.9) becomes (12, -3).
        /// </summary>
        public System.Drawing.Point Point
        {
            get
            {
                System.Windows.Point wpfPoint = _inkPoint.PointData;
                return new System.Drawing.Point((int)wpfPoint.X, (int)_inkPoint.PointData.Y);
            }
        }

        public InkPoint InkPoint
        {
            get
            {
                return _inkPoint;
            }
        }
        
        public int ContactId
        {
            get { return _contactId; }
        }

        public int BoardId
        {
            get { return _boardId; }
        }

        public bool ForceToolChange
        {
            get { return _bForceToolChange; }
        }
    }
}
