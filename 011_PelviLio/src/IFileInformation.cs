namespace PelviLio
{
    /// <summary>
    /// An abstraction over FIle.Exists
    /// </summary>
    public interface IFileInformation
    {
        /// <summary>
        /// Returns whether a file exists at the given path.
        /// </summary>
        bool FileExists(string pathToFile);
        /// <summary>
        /// Returns the major version part of the file at the given path.
        /// </summary>
        int GetFileMajorPart(string pathToFile);
    }
}
