using System.IO;                                    // for io functions.
namespace DraveZo
{
    public sealed class TemporaryFile
    {
        private const string DOCVIEWER_TEMPFILE_NAME = "VelleVio1CaptureTemporaryFile";
        /// <summary>
        /// Returns the first free name in the temp folder, trying
        /// "VelleVio1CaptureTemporaryFile.png" first and then the same name with 0, 1, 2 and so on
        /// appended. The file isn't created, so another process can take the name before the caller
        /// writes it.
        /// </summary>
        public static string GetTemporarySMARTDocFile()
        {
            string path = Path.GetTempPath();
            string tempfile = DOCVIEWER_TEMPFILE_NAME + ".png";
            short count = 0;
            
            tempfile = Path.Combine(path, tempfile);
            while (File.Exists(tempfile))
            {
                tempfile = DOCVIEWER_TEMPFILE_NAME + count + ".png";
                // count is a short; past 32767 it wraps to negative numbers instead of stopping.
                count++;
                tempfile = Path.Combine(path, tempfile);
            }

            return tempfile;
        }
    }
}
