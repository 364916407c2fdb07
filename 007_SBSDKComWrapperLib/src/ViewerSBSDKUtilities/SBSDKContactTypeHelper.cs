using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.MemoryMappedFiles;
using DraveZo;

namespace ViewerSBSDKUtilities
{
	/// <summary>
	/// Layout of the record read from shared memory. Field order and sizes have to match the
	/// writer's layout.
	/// </summary>
	internal struct LastMouseEventInfo
	{
		public Int32 m_structLength;
		public Int32 m_pointerID;
		public Int32 m_inputType;
		public UInt32 m_timestamp;
	};
	/// <summary>
	/// This class implements a singleton to provide helper functionality and state information
	/// regarding what input type is currently being used with respect to HID devices and with
	/// respect to the information reported by SBSDK when using simulated mouse events.
	/// </summary>
	public class SBSDKContactTypeHelper
	{
		#region Private methods for this singleton class
		/// <summary>
		/// Records older than this, in milliseconds, are taken to mean the board service is gone,
		/// and the result is NotBoard.
		/// </summary>
		const long kDefaultAssumeServiceDiedAge = 9000; // 9 seconds (a little longer than TOUCH_TIMEOUT + arbitrary cushion)
		/// <summary>
		/// Records from the board service are only trusted within this many milliseconds. Records
		/// this helper made itself use the 400 ms window below.
		/// </summary>
		const long kDefaultAssumeNotBoardSimulatedAge = 300; // 300 ms
		const long kDefaultAssumeNotBoardAgeSelfGeneratedEvents = 400; // 400 ms

		// singleton instance, HID device tracking, and State info related to information reported with simulated mouse events
		private static SBSDKContactTypeHelper _instance = null;
		/// <summary>
		/// The dictionary is static, so it outlives resetting _instance and keeps device
		/// classifications. No locking is done, so access is assumed to be single-threaded.
		/// </summary>
		private static Dictionary<int, SBSDK.InputType> _hidDeviceTypes = new Dictionary<int, SBSDK.InputType>();
		private ISharedMemoryAccessor _sharedMemoryAccessor;

		private long _lastMouseEventGeneratedTimestamp = 0;
		private SBSDK.InputType _lastMouseEventGeneratedInputType;
		private int _lastMouseEventGeneratedPointerId = -1;


		// private constructor
		private SBSDKContactTypeHelper(ISharedMemoryAccessor accessor = null)
		{
			// If the shared memory cannot be opened, the failure is only logged. Later reads then
			// fail, and GetLastContactType handles that.
			_sharedMemoryAccessor = accessor ?? new SharedMemoryAccessor();

			try
			{
				_sharedMemoryAccessor.OpenExisting("Local\\SMARTBoardService.LastMouseEventInfo", MemoryMappedFileRights.Read);
			}
			catch (Exception ex)
			{
				DraveZo.Logger.LogException("SBSDKContactTypeHelper:SBSDKContactTypeHelper", ex);
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// This method returns the input type of a HID device id.
		/// </summary>
		/// <param name="hidDeviceId">The device id to check</param>
		/// <returns>The input type mapped to the device id</returns>
		public SBSDK.InputType InputTypeForHIDDeviceId(int hidDeviceId)
		{
			if (_hidDeviceTypes.ContainsKey(hidDeviceId))
			{
				return _hidDeviceTypes[hidDeviceId];
			}
			return SBSDK.InputType.Unknown;
		}

		/// <summary>
		/// This method maps a HID device id to an input type.
		/// </summary>
		/// <param name="hidDeviceId">The hid device id</param>
		/// <param name="inputType">The input type</param>
		public void SetInputTypeForHIDDeviceId(int hidDeviceId, SBSDK.InputType inputType)
		{
			_hidDeviceTypes[hidDeviceId] = inputType;
		}

		/// <summary>
		/// Returns false if there are no HIDFinger devices.
		/// </summary>
		/// <returns>True if HIDFinger device(s) connected, false otherwise</returns>
		public bool HasHIDFingerDevice()
		{
			return _hidDeviceTypes.ContainsValue(SBSDK.InputType.Touch);
		}


		/// <summary>
		/// This method returns the instance of the SBSDKContactTypeHelper singleton.
		/// </summary>
		/// <returns>The singleton instance</returns>
		public static SBSDKContactTypeHelper GetInstance(ISharedMemoryAccessor accessor = null)
		{
			// Not thread-safe. The accessor argument is only used when the instance is created,
			// and is ignored after that.
			if (_instance == null)
			{
				_instance = new SBSDKContactTypeHelper(accessor);
			}
			return _instance;
		}

		/// <summary>
		/// This method sets the most recent report of a mouse event and the InputType associated with the event.
		/// The actual timestamp of when this call was made will also be saved.
		/// </summary>
		/// <param name="inputType">The input type of the event</param>
		/// <param name="pointerId">The pointer id of the event</param>
		public void SetLastMouseEventGeneratedInputInfo(SBSDK.InputType inputType, int pointerId)
		{
			_lastMouseEventGeneratedInputType = inputType;
			_lastMouseEventGeneratedPointerId = pointerId;
			// Environment.TickCount is in milliseconds, the same unit compared against the
			// shared-memory timestamp.
			_lastMouseEventGeneratedTimestamp = unchecked((uint)Environment.TickCount);
		}

		/// <summary>
		/// This method will return the input type for the most recent contact event
		/// as reported by SBSDK, or the last SET.  Call this method only after the first
		/// call to GetContact in a sequence of events.
        /// This method also returns the pointerId in an out param.
		/// </summary>
        /// <param name="pointerId">out pointerId for the most recent contact event</param>
		/// <returns>InputType enum</returns>
        public SBSDK.InputType GetLastContactType(out int pointerId)
		{
			// read shared memory
			LastMouseEventInfo m = new LastMouseEventInfo();

			try
			{
				// A failed read drops the singleton so the next GetInstance reopens the shared
				// memory. Until then, this call carries on with a zero timestamp.
				m = _sharedMemoryAccessor.ReadStruct<LastMouseEventInfo>();
                pointerId = m.m_pointerID;
			}
			catch (Exception)
			{
				// clear the singleton's MemoryMappedFileAccessor by clearing the instance, the next call will refresh the instance and sharedMemoryAccessor
				_instance = null;
                pointerId = -1;
				m.m_inputType = (int) SBSDK.InputType.NotBoard;
				m.m_timestamp = 0;
			}

			long now = unchecked((uint)Environment.TickCount);
			// Uses whichever record is newer, this process's own or the board service's, for both
			// the pointer id and the age. For example, own=1000 and shared=900 means the own
			// record is used.
			bool generatedMore = _lastMouseEventGeneratedTimestamp > m.m_timestamp;
			if (generatedMore)
				pointerId = _lastMouseEventGeneratedPointerId;
			// A negative age, meaning a timestamp ahead of now, counts as stale too. An age of zero
			// is a record from this same tick.
			long age = now - (generatedMore ? _lastMouseEventGeneratedTimestamp : m.m_timestamp);

			// verify that the infomation coming from Board service isn't too old and isn't ahead of now

			// check services timestamps
			if (age < 0 || age > kDefaultAssumeServiceDiedAge)
			{
				// if the service has died, treat the input as not coming from a board
				// Boards never final "stylus up" when going to black screen (standby mode)
				return SBSDK.InputType.NotBoard;
			}

			SBSDK.InputType returnInputType = SBSDK.InputType.NotBoard;

			// just about to reprocess -- assume it's not a board until proven otherwised.
			if ((!generatedMore && age < kDefaultAssumeNotBoardSimulatedAge) ||
				(generatedMore && age < kDefaultAssumeNotBoardAgeSelfGeneratedEvents))
			{
                // A recent record reported as Pen is returned as Touch. Records older than the
                // window give NotBoard.
                if (generatedMore && _lastMouseEventGeneratedInputType == SBSDK.InputType.Pen || 
                   !generatedMore && m.m_inputType == (int)SBSDK.InputType.Pen)
				{
					// ignore stray up from pen, but execute time-outs
					returnInputType = SBSDK.InputType.Touch;
				}
				else
				{
					{
                        returnInputType = generatedMore ? _lastMouseEventGeneratedInputType : (SBSDK.InputType)m.m_inputType;
					}
				}
			}

			return returnInputType;
		}
		#endregion
	};
}
