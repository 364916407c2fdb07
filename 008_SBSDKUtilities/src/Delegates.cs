/*
 * Defines the values that the contact and tool-change code passes around: contact states, input
 * kinds, accessibility state flags, a queued-action kind, and the delegate signatures that report
 * raw contacts, pointer tool changes and ink tool changes.
 */
using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Security.Permissions;

using SBSDKComWrapperLib;
using SBSDKProxyCommon;
using SBSDKUtilities.Model;
using DraveZo;

namespace SBSDKUtilities
{
    /// <summary>
    /// Numbering starts at 1, so DOWN=1, MOVE=2 and UP=3. These match the numeric values of the
    /// same-named states in _SBCSDK_CONTACT_STATE. FAKE_CLICK=4 has no counterpart there; the
    /// annotation handler queues it to stand for a synthetic left click.
    /// </summary>
    public enum ContactType { SBCSDK_CONTACT_DOWN = 1, SBCSDK_CONTACT_MOVE, SBCSDK_CONTACT_UP, FAKE_CLICK };

    public enum InputType
    {
        Undefined, Finger, Pen, Eraser, Mouse,
        /// <summary>
        /// These names are aliases that share a value with a base member. For example, TouchInput
        /// and SBSDK_InputType_PenWithTouch both equal Finger (1), so a comparison or switch cannot
        /// tell them apart.
        /// </summary>
        TouchInput = Finger, SBSDK_InputType_PenWithTouch = Finger,
        Stylus = Pen, SBSDK_InputType_Stylus = Pen, ErasingStylus = Eraser, SBSDK_InputType_Mouse = Mouse
    }

    public delegate void ProcessContactHandler(Int32 hWnd, ContactType iState, Int32 lTimeStamp, Int32 iId,
                                               Single fX,
                                               Single fY, Single fVelocityX, Single fVelocityY, Single fWidth,
                                               Single fHeight, Single fPCAAngle, Single fIntensity, Single fPCAWidth,
                                               Single fPCAHeight);

    public delegate void PointerTypeChangeHandler(Int32 boardNumber, Int32 pointerID, SBSDKHelper.ToolType type, Color color, Boolean forceUpdate);

    [FlagsAttribute]
    public enum AccessiblityState
    {
        /// <summary>
        /// 0x7fffffff has every bit set except the sign bit, so it includes each of the other three
        /// flags.
        /// </summary>
        STATE_SYSTEM_VALID = 0x7fffffff,
        STATE_SYSTEM_INVISIBLE = 0x00008000,
        STATE_SYSTEM_FOCUSABLE = 0x00100000,
        STATE_SYSTEM_HASPOPUP = 0x40000000
    }

    internal struct LastMouseEventInfo
    {
#pragma warning disable 169,649
        public Int32 m_structLength;
        public Int32 m_pointerID;
        public Int32 m_inputType;
        public UInt32 m_timestamp;
#pragma warning restore 169,649
    }

    /// <summary>
    /// The worker thread branches on this value: ToolChange actions carry XML, and Contact actions
    /// carry a point and a contact id.
    /// </summary>
    public enum ActionType {ToolChange, Contact}

    public delegate void ToolChangeEventHandler(int boardId, int pointerId, InkTool tool, params InputType[] inputTypes);

}
