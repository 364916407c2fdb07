/*
 * Maps pointer ids to ink tools for the presentation. Three negative keys start with defaults: a
 * red pen 3 wide for stylus, selection for finger, and the default eraser.
 * helper_PointerTypeChanged overwrites entries when a tool change arrives, and GetToolForPointerId
 * reads them back.
 */
using System;
using System.Collections.Generic;
using SBSDKUtilities;
using DraveZo;
using DraveZo.SBSDK;
using System.Windows.Media;
using System.Linq;
using InputType = SBSDKUtilities.InputType;

namespace TelbeNor
{
    internal class PresentationToolSource : IToolSource
    {
        /// <summary>
        /// Board ids, pointer ids and these negative keys all share one dictionary.
        /// </summary>
        const int HIDTypeFinger = -6;
        const int HIDTypeStylus = -7;
        const int HIDTypeEraser = -8;

        private Dictionary<int, InkTool> _toolMap = new Dictionary<int, InkTool>();

        public PresentationToolSource()
        {
            InkTool mouseTool = new InkTool();
            mouseTool.SetPenTool(Colors.Red, 3, false);

            _toolMap[HIDTypeStylus] = mouseTool;
            _toolMap[HIDTypeFinger] = InkTool.SelectionTool;
            _toolMap[HIDTypeEraser] = InkTool.DefaultEraserTool;
        }

        #region Methods
        /// <summary>
        /// Stores the tool under the board id and the pointer id, and also under each fixed key
        /// whose input type appears in inputTypes.
        /// </summary>
        internal void helper_PointerTypeChanged(int boardId, int pointerId, InkTool tool, params SBSDKUtilities.InputType[] inputTypes)
        {
            _toolMap[boardId] = tool;
            _toolMap[pointerId] = tool;

            if (inputTypes.Contains(InputType.ErasingStylus))
            {
                _toolMap[HIDTypeEraser] = tool;
            }

            if (inputTypes.Contains(InputType.Finger))
            {
                _toolMap[HIDTypeFinger] = tool;
            }

            if (inputTypes.Contains(InputType.Stylus))
            {
                _toolMap[HIDTypeStylus] = tool;
            }
        }

        /// <summary>
        /// Returns null for an id that has no entry.
        /// </summary>
        public InkTool GetToolForPointerId(int pointerId)
        {
            if (_toolMap.ContainsKey(pointerId))
                return _toolMap[pointerId];

            return null;
        }
        #endregion
    }
}
