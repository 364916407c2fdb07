using System;
using System.Runtime.InteropServices;
using System.IO.MemoryMappedFiles;

namespace SBSDKUtilities
{
    /// <summary>
    /// Decides whether the latest mouse event came from pen, touch or mouse by comparing shared
    /// memory written by the board service with input this process generated itself.
    /// </summary>
    public class SBSDKContactTypeHelper
    {
        /// <summary>
        /// Ages are milliseconds from Environment.TickCount: older than 9000 means the service is
        /// treated as not running; the 300 and 400 windows bound how long a recorded type is
        /// trusted.
        /// </summary>
        const long kDefaultAssumeServiceDiedAge = 9000;
        const long kDefaultAssumeNotBoardSimulatedAge = 300;
        const long kDefaultAssumeNotBoardAgeSelfGeneratedEvents = 400;        

        static SBSDKContactTypeHelper _instance;
        MemoryMappedFile _sharedMemory;

        long _lastMouseEventGeneratedTimestamp;
        InputType _lastMouseEventGeneratedInputType;
        int _lastMouseEventGeneratedPointerId = -1;

        SBSDKContactTypeHelper()
        {
            try
            {
                // Read-only open; if the service has not created the mapping, the field stays null
                // and later reads fall into the catch and report Mouse.
                _sharedMemory = MemoryMappedFile.OpenExisting("Local\\SMARTBoardService.LastMouseEventInfo", MemoryMappedFileRights.Read);
            }
            catch (Exception) { }
        }

        public static SBSDKContactTypeHelper GetInstance()
        {
            if (_instance == null)
            {
                _instance = new SBSDKContactTypeHelper();
            }

            return _instance;
        }

        /// <summary>
        /// Records input this process generated so GetLastContactType can prefer it when it is
        /// newer than the service's entry.
        /// </summary>
        public void SetLastMouseEventGeneratedInputInfo(InputType inputType, int pointerId)
        {
            _lastMouseEventGeneratedInputType = inputType;
            _lastMouseEventGeneratedPointerId = pointerId;
            _lastMouseEventGeneratedTimestamp = Environment.TickCount;
        }

        public InputType GetLastContactType(ref int pointerId)
        {
            LastMouseEventInfo info = new LastMouseEventInfo();
            MemoryMappedViewAccessor accessor;

            try
            {
                accessor = _sharedMemory.CreateViewAccessor(0, Marshal.SizeOf(info), MemoryMappedFileAccess.Read);
                accessor.Read<LastMouseEventInfo>(0, out info);
                pointerId = info.m_pointerID;
            }

            catch (Exception)
            {
                // Clearing the singleton makes the next GetInstance build a new helper, which
                // retries opening the shared memory.
                _instance = null; // Force re-opening of memory mapped file 
                pointerId = -1;
                return InputType.Mouse;
            }

            long timestamp = Environment.TickCount;
            // Whichever source has the later timestamp wins; for example self at 1000 and service
            // at 950 means the self-generated info and pointer id are used.
            bool usedLastEventGeneratedBySelf = _lastMouseEventGeneratedTimestamp > (long)info.m_timestamp;
            pointerId = usedLastEventGeneratedBySelf ? _lastMouseEventGeneratedPointerId : pointerId;          
            long eventAge = timestamp - (usedLastEventGeneratedBySelf ? _lastMouseEventGeneratedTimestamp : (long)info.m_timestamp);

            // It has been too long since BoardService/DS updated the shared memory. Maybe he died or has not even been running.
            // Return default value for mouse.
            if (eventAge < 0 || eventAge > kDefaultAssumeServiceDiedAge)
            {
                return InputType.Mouse;
            }

            // If BoardService/DS updated the Input Type and we are not waiting for SBSDK Mouse Proc to use it ... use it!
            // Note that we are assuming the Board Service isn't accurate and will force it to Pen when not board touch
            // is detected.

            InputType retval = InputType.Mouse;

            if ((!usedLastEventGeneratedBySelf && eventAge < kDefaultAssumeNotBoardSimulatedAge)
                || (usedLastEventGeneratedBySelf && eventAge < kDefaultAssumeNotBoardAgeSelfGeneratedEvents)
            )
            {
                // A recent event recorded as Mouse is reported as Pen, since within the window it
                // is taken to come from the board rather than a real mouse.
                if ((usedLastEventGeneratedBySelf && _lastMouseEventGeneratedInputType == InputType.Mouse) || (!usedLastEventGeneratedBySelf && info.m_inputType == (int)InputType.Mouse))
                {
                    retval = InputType.Pen;
                }
                else
                {
                    retval = (InputType)(usedLastEventGeneratedBySelf ? (int)_lastMouseEventGeneratedInputType : info.m_inputType);
                }                
            }

            return retval;
        }
    }
}
