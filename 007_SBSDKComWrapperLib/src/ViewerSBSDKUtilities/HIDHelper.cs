using System;
using System.Collections.Generic;
using System.Linq;
using SBSDKComWrapperLib;
using System.Windows.Input;
using DraveZo;

namespace ViewerSBSDKUtilities
{
	/// <summary>
	/// Classifies WPF stylus and mouse input and records it in the shared SBSDKContactTypeHelper
	/// singleton.
	/// </summary>
	public class HIDHelper
	{
		/// <summary>
		/// Returns true if there is a non-HID board attached to the display
		/// </summary>
		/// <param name="bi">BoardInfo instance to use</param>
		/// <param name="boardIds">The current attached boards for the display connected to IWBSDK</param>
		/// <returns>True if a non-HID board is attached, else false</returns>
		public static bool HasNonHIDAttachedBoard(BoardInfo bi, List<int> boardIds)
		{
			// A null or empty list means no non-HID board. The check stops at the first board that
			// is not HID-only.
			if (null != boardIds && boardIds.Count > 0)
			{
				foreach (int boardId in boardIds)
				{
					if (!bi.IsHIDModeOnly(boardId))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Set the last contact event info as reported by the StylusDown event args.
		/// </summary>
		/// <param name="e">The event args from stylus down</param>
		/// <returns>The intput type associated with the down event</returns>
		public static SBSDK.InputType SetLastContactEventFromStylusDown(StylusDownEventArgs e)
		{
			SBSDKContactTypeHelper instance = SBSDKContactTypeHelper.GetInstance();
			// use the stylus device id as the pointer id
			SBSDK.InputType inputType = HIDHelper.GetInputTypeFromStylusDown(e);
			// Records the classified type with a timestamp. GetLastContactType prefers this record
			// over the board service's when it is newer.
			instance.SetLastMouseEventGeneratedInputInfo(inputType, e.StylusDevice.Id);

			return inputType;
		}

		/// <summary>
		/// Get the input type from stylus down event args
		/// </summary>
		/// <param name="e">Args from stylus down</param>
		/// <returns>The input type</returns>
		public static SBSDK.InputType GetInputTypeFromStylusDown(StylusDownEventArgs e)
		{
			// Mouse or stylus events without a stylus device are treated as NotBoard.
			SBSDK.InputType inputType = SBSDK.InputType.NotBoard;
			if (null != e.StylusDevice)
			{
				inputType = GetInputTypeFromStylusDevice(e.StylusDevice);
			}
			return inputType;
		}

		/// <summary>
		/// Gets the input type from mouse event args
		/// </summary>
		/// <param name="e">args</param>
		/// <returns>The input type</returns>
		public static SBSDK.InputType GetInputTypeFromMouseEventArgs(MouseEventArgs e)
		{
			SBSDK.InputType inputType = SBSDK.InputType.NotBoard;
			if (null != e.StylusDevice)
			{
				inputType = GetInputTypeFromStylusDevice(e.StylusDevice);
			}
			return inputType;
		}

		/// <summary>
		/// Gets the input type from contact data and HID tabletdevice type
		/// </summary>
		/// <param name="device">The StylusDevice object</param>
		/// <returns>The input type</returns>
		public static SBSDK.InputType GetInputTypeFromStylusDevice(StylusDevice device)
		{
			SBSDKContactTypeHelper instance = SBSDKContactTypeHelper.GetInstance();
			// The first classification of a device id is cached and reused. A later inverted state
			// on the same id is not rechecked.
			SBSDK.InputType inputType = instance.InputTypeForHIDDeviceId(device.Id);
			if (inputType == SBSDK.InputType.Unknown)
			{
				// An inverted stylus is the pen's eraser end. A tablet of Stylus type is a pen,
				// and everything else counts as touch.
				if (device.Inverted)
				{
					inputType = SBSDK.InputType.PenEraser;
				}
				else if (null != device.TabletDevice && device.TabletDevice.Type == TabletDeviceType.Stylus)
				{
					inputType = SBSDK.InputType.Pen;
				}
				else
				{
					inputType = SBSDK.InputType.Touch;
				}
				instance.SetInputTypeForHIDDeviceId(device.Id, inputType);
			}
			return inputType;
		}
	}
}
