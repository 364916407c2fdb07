using System.Collections.Generic;

namespace VellaNia
{
    /// <summary>
    /// Classes wishing to perform stroke recognition (i.e. WintabController and InkController) should implement this
    /// interface.
    /// </summary>
    public interface IRecognitionEngine
    {
        /// <summary>
        /// Checks whether the recognition engine is available for use
        /// </summary>
        /// <returns>true if available, false if not</returns>
        bool IsAvailable();

        /// <summary>
        /// Initializes a session with the recognition engine
        /// </summary>
        /// <returns>true if successful, false if not</returns>
        bool StartSession();

        /// <summary>
        /// Sends a list of strokes to the recognition engine
        /// </summary>
        /// <param name="s">strokes to send, sent in order of the list</param>
        /// <returns></returns>
        bool AddStrokes(List<InkBase> s);

        /// <summary>
        /// Gets the result of the recognition
        /// </summary>
        /// <returns>the result of the recognition for strokes sent by AddStrokes</returns>
        string GetResult();

        /// <summary>
        /// Ends the current session with the recognition engine
        /// </summary>
        /// <returns>true if successfully ended, false if not</returns>
        bool EndSession();

        /// <summary>
        /// Frees up the resources used by the engine for this session
        /// </summary>
        void Uninitialize();
    }
}
