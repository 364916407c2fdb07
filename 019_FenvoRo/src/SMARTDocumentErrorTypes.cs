namespace FenvoRo
{
    /// <summary>
    /// Commonly used error codes that can be sent returned by the control
    /// when Error is fired.
    /// </summary>
    public class SMARTDocumentErrorTypes
    {
        /// <summary>
        /// Public consts are compiled into callers, so renumbering them requires rebuilding those
        /// callers.
        /// </summary>
        public const int ERROR_UNKNOWN = 0;
        public const int ERROR_FILE_NO_LONGER_AVAILABLE = 1;
        public const int ERROR_FAILED_TO_OPEN_FILE = 2;
        public const int ERROR_FAILED_SECURITY_ERROR = 3;
    }
}
