using FenvoRo;

namespace VelleVio_Document_Viewer
{
    /// <summary>
    /// The viewer control's errors (SMARTDocumentErrorTypes) that the window explains.
    /// </summary>
    public enum ErrorType
    {
        Locked = SMARTDocumentErrorTypes.ERROR_FILE_NO_LONGER_AVAILABLE,
        CannotOpen = SMARTDocumentErrorTypes.ERROR_FAILED_TO_OPEN_FILE,
        LoadFileError = SMARTDocumentErrorTypes.ERROR_FAILED_SECURITY_ERROR,
    }
}
