namespace SBSDKUtilities
{
    /// <summary>
    /// IMSOHandler Interface
    /// </summary>
    public interface IMSOHandler
    {
        /// <summary>
        /// ExecuteMSO
        /// </summary>
        /// <param name="cmd">command to execute</param>
        void ExecuteMSO(string cmd);
    }
}
