using System;

namespace VelleVio
{
    /// <summary>
    /// One window found by the WindowEnumerator. A window marked safe from removal keeps its
    /// overlay until eligibleForRemovalTime, even when the enumerator does not list it.
    /// </summary>
    public class WindowEvaluationState
    {
        public IntPtr hWnd;
        public bool bSafeFromRemoval;
        public DateTime eligibleForRemovalTime;

        /// <summary>
        /// Protects the window for the given number of milliseconds from now.
        /// </summary>
        public void SetSafeFromRemoval(long milliseconds)
        {
            bSafeFromRemoval = true;
            eligibleForRemovalTime = DateTime.Now.AddMilliseconds(milliseconds);
        }
    }
}
