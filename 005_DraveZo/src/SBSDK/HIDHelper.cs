using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace DraveZo.SBSDK
{
    /// <summary>
    /// A collection of static methods support working with HID
    /// based boards and tablets in WPF and WinForms apps.
    /// </summary>
    public class HIDHelper
    {
        /// <summary>
        /// Determines if the list of boards contains a non-HID board.
        /// </summary>
        /// <param name="bi">The IBoardDataSource to find the attached boards on windows.</param>
        /// <param name="boardIds">The list of board ids.</param>
        /// <returns>True if a non-HID based board is found else False.</returns>
        public static bool HasNonHIDAttachedBoard(IBoardDataSource bi, List<int> boardIds)
        {
            // A null or empty list returns false without calling bi.
            if (null != boardIds && boardIds.Count > 0)
            {
                foreach (int boardId in boardIds)
                {
                    if (false == bi.IsHIDModeOnly(boardId))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Records the type and device ID with the current tick, so GetLastContactType can prefer
        /// this local data over the service's.
        /// </summary>
        public static InputType SetLastContactEventFromStylusDown(StylusDownEventArgs e)
        {
            SBSDKContactTypeHelper helper = SBSDKContactTypeHelper.GetInstance();
            InputType inputType = GetInputTypeFromStylusDown(e);
            helper.SetLastMouseEventGeneratedInputInfo(inputType, e.StylusDevice.Id);
            return inputType;
        }

        /// <summary>
        /// Returns the InputType (Eraser. Pen, Finger) or Undefined from
        /// a <see cref="StylusDownEventArgs"/>.
        /// </summary>
        /// <param name="e">The input args from WPF.</param>
        /// <returns>The input type.</returns>
        public static InputType GetInputTypeFromStylusDown(StylusDownEventArgs e)
        {
            // No stylus device means the event came from a real mouse.
            InputType inputType = InputType.Mouse;

            if (null != e.StylusDevice)
            {
                inputType = GetInputTypeFromStylusDevice(e.StylusDevice);
            }
            return inputType;
        }

        public static InputType GetInputTypeFromMouseEventArgs(MouseEventArgs e)
        {
            InputType inputType = InputType.Mouse;

            if (null != e.StylusDevice)
            {
                inputType = GetInputTypeFromStylusDevice(e.StylusDevice);
            }
            return inputType;
        }

        /// <summary>
        /// Classifies a device once and caches the result by device ID in a static map. Later calls
        /// reuse the first answer for that ID.
        /// </summary>
        public static InputType GetInputTypeFromStylusDevice(StylusDevice device)
        {
            SBSDKContactTypeHelper helper = SBSDKContactTypeHelper.GetInstance();
            InputType inputType = helper.InputTypeForHIDDeviceId(device.Id);
            if (InputType.Undefined == inputType)
            {
                // Inverted is checked first, so a stylus held eraser end down counts as Eraser.
                // Any non-stylus tablet device counts as Finger.
                if (device.Inverted)
                    inputType = InputType.Eraser;
                else if (device.TabletDevice != null && device.TabletDevice.Type == TabletDeviceType.Stylus)
                    inputType = InputType.Pen;
                else
                    inputType = InputType.Finger;

                helper.SetInputTypeForHIDDeviceId(device.Id, inputType);
            }
            return inputType;
        }
    }
}
