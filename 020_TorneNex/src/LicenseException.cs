using TorneNex.Messages;

namespace TorneNex
{
    /// <summary>
    /// Public only to allow for printing of license exceptions, but really shouldn't be used externally.
    /// Catch System.Execption if you want to catch License exceptions too...
    /// </summary>
    public class LicenseException : System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseException"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public LicenseException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseException"/> class with a specific error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
        public LicenseException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
