using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.MemoryMappedFiles;
using System.Windows.Input;

namespace DraveZo.SBSDK
{
    /// <summary>
    /// A singleton class that uses a combination of WPF and BraneTiaService
    /// events and settings to determine the contact type of the last event.
    /// </summary>
    /// <remarks>
    /// The class keeps state across calls and thus is really a singleton.
    /// </remarks>
    public class SBSDKContactTypeHelper
    {
        /// <summary>
        /// Ages are in milliseconds, measured from Environment.TickCount.
        /// </summary>
        private const long kDefaultAssumeServiceDiedAge = 9000L;
		private const long kDefaultAssumeNotBoardSimulatedAge = 300L;
		private const long kDefaultAssumeNotBoardAgeSelfGeneratedEvents = 400L; // longer because processing could happen on another thread

        /// <summary>
        /// Use a singleton to maintain state across calls to GetLastEventContactType
        /// </summary>
        private static SBSDKContactTypeHelper _instance = null;
        /// <summary>
        /// Static, so cached device types survive when the singleton is dropped and recreated.
        /// </summary>
        private static Dictionary<int, InputType> _hidDeviceTypes = new Dictionary<int, InputType>();
        // A single copy of the accessor - its open/close/read methods work in the context of the calling instance
        private ISharedMemoryAccessor _sharedMemoryAccessor;
        private uint _lastMouseEventGeneratedTimestamp;
		private int _lastMouseEventGeneratedPointerId = -1; // avoid 0 which is a "special" but valid pointer id
        private InputType _lastMouseEventGeneratedInputType;
        private uint _lastNowValue;

		public InputType InputTypeForHIDDeviceId(int hidDeviceId)
        {
            if (_hidDeviceTypes.ContainsKey(hidDeviceId))
            {
                return _hidDeviceTypes[hidDeviceId];
            }
            else
            {
                return InputType.Undefined;
            }
        }

        public void SetInputTypeForHIDDeviceId(int hidDeviceId, InputType inputType)
        {
            _hidDeviceTypes[hidDeviceId] = inputType;
        }

        public bool HasHIDFingerDevice()
        {
            return _hidDeviceTypes.ContainsValue(InputType.Finger);
        }

        /// <summary>
        /// If the shared mapping can't be opened, the failure is only logged. Later reads then fail
        /// and are handled in GetLastMouseEventInfo.
        /// </summary>
        private SBSDKContactTypeHelper(ISharedMemoryAccessor accessor = null)
        {
            _sharedMemoryAccessor = accessor != null ? accessor : new SharedMemoryAccessor();

            try
            {
                _sharedMemoryAccessor.OpenExisting("Local\\BraneTiaService.LastMouseEventInfo", MemoryMappedFileRights.Read);
            }
            catch (Exception e)
            {

                Logger.LogException("SBSDKContactTypeHelper:SBSDKContactTypeHelper", e);
            }
        }

        /// <summary>
        /// Get the singleton instance of the class.
        /// </summary>
        /// <returns>The singleton instance.</returns>
        public static SBSDKContactTypeHelper GetInstance(ISharedMemoryAccessor accessor = null)
        {
            // The accessor is used only when the instance is first created; later arguments are
            // ignored.
            if (null == _instance)
            {
                _instance = new SBSDKContactTypeHelper(accessor);
            }
            return _instance;
        }

        /// <param name="inputType">The tool that generated the last mouse event which has used to create the event args.
        /// This could be from the service/driver or generated locally. Either way it is valid input for the last mouse event.</param>
        public void SetLastMouseEventGeneratedInputInfo(InputType inputType, int pointerId)
        {
            _lastMouseEventGeneratedInputType = inputType;
			_lastMouseEventGeneratedPointerId = pointerId;
            // TickCount is cast to uint, so the stamp keeps rising past the sign change and wraps
            // to 0 only at 2^32.
            _lastMouseEventGeneratedTimestamp = (uint)Environment.TickCount;
        }

        public LastMouseEventInfo GetLastMouseEventInfo(ref int pointerId)
		{
            LastMouseEventInfo info = new LastMouseEventInfo();
            try
            {
                info = _sharedMemoryAccessor.ReadStruct<LastMouseEventInfo>();
				pointerId = info.m_pointerID;
            }
            catch (Exception)
            {
				// Clearing the singleton makes the next GetInstance reopen the mapping. Timestamp
				// 0 makes the local data win if any was recorded.
				_instance = null;
				pointerId = -1;
                info.m_inputType = 4;
                info.m_timestamp = 0;
            }
            return info;
        }

		/// <summary>
		/// Returns how "recently" the service/driver recorded the last mouse down event.
		/// </summary>
		/// <returns>The InputType of the last mouse event the BraneTiaService recorded.</returns>
		public InputType GetLastContactType(ref int pointerId)
        {
            LastMouseEventInfo info = GetLastMouseEventInfo(ref pointerId);
            uint tickCount = (uint) Environment.TickCount;
            
            // The tick counter wrapped, so older local stamps would look newer than now. Local
            // data is discarded.
            if ( (tickCount < _lastNowValue) )
            {
                _lastMouseEventGeneratedTimestamp = 0;
                _lastMouseEventGeneratedPointerId = -1;
                _lastMouseEventGeneratedInputType = InputType.Undefined;
            }
            _lastNowValue = tickCount;
            
            // Local data wins only when strictly newer than the service's; on a tie the service's
            // data is used.
            bool localGeneratedDataIsOK = (_lastMouseEventGeneratedTimestamp > info.m_timestamp);
            if (localGeneratedDataIsOK)
			{
				pointerId = _lastMouseEventGeneratedPointerId;
			}
            // Example: tick 10,000 with a stamp of 9,800 gives age 200. That is under 300, so the
            // service's type is used.
            long age = tickCount - (localGeneratedDataIsOK ? _lastMouseEventGeneratedTimestamp : info.m_timestamp);

            // Older than 9 s means the service is assumed gone, and input counts as mouse.
            if (age < 0 || age > kDefaultAssumeServiceDiedAge)
            {
                return InputType.Mouse;
            }

            InputType inputType = InputType.Mouse;
            
            // This becomes the age test for mouse events that were  generated locally
			// there can be a fairly long delay between the mouse down and the info being processed on another thread - 
			// but quite short between up down pairs

            if ( (!localGeneratedDataIsOK && (age < kDefaultAssumeNotBoardSimulatedAge)) ||
				 (localGeneratedDataIsOK  && (age < kDefaultAssumeNotBoardAgeSelfGeneratedEvents)) )
            {
                // An Undefined source type falls back to Pen rather than Mouse.
                if ((localGeneratedDataIsOK && _lastMouseEventGeneratedInputType == InputType.Undefined) ||
                    (!localGeneratedDataIsOK && info.m_inputType == (uint) InputType.Undefined))
                {
					/*
					 * let previous event handle it. mouse details did not come from board service or are unknown
					 */
                    inputType = InputType.Pen;
                }
                else
                {
                    inputType = (localGeneratedDataIsOK ? _lastMouseEventGeneratedInputType : (InputType)info.m_inputType);
                }
            }

            return inputType;
        }
    }
}
