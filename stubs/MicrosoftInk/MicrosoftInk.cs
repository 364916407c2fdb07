// Stand-in for Microsoft.Ink (the Tablet PC ink and handwriting recognition library): only the
// members VellaNia calls. No handwriting recogniser exists here, so none is reported installed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Microsoft.Ink
{
    [Flags]
    public enum InkClipboardFormats { None = 0, InkSerializedFormat = 1, CopyMask = 0xff }

    [Flags]
    public enum InkClipboardModes { Copy = 0, Cut = 1 }

    public enum RecognitionStatus { NoError = 0, NoDefaultRecognizer = 1 }

    public class Stroke { }

    public class Strokes : List<Stroke> { }

    /// <summary>
    /// Holds ink in serialized form and as strokes.
    /// </summary>
    public class Ink
    {
        private byte[] _data = new byte[0];
        public Strokes Strokes { get; } = new Strokes();

        public void Load(byte[] data) { _data = (byte[])data.Clone(); }

        public Stroke CreateStroke(Point[] points)
        {
            Stroke stroke = new Stroke();
            Strokes.Add(stroke);
            return stroke;
        }

        /// <summary>
        /// Puts the loaded ink on the clipboard as "Ink Serialized Format".
        /// </summary>
        public void ClipboardCopy(InkClipboardFormats formats, InkClipboardModes modes)
        {
            System.Windows.Forms.Clipboard.SetData("Ink Serialized Format", new MemoryStream(_data));
        }
    }

    /// <summary>
    /// The handwriting recognisers installed: none here.
    /// </summary>
    public class Recognizers
    {
        public int Count { get { return 0; } }
    }

    public class RecognitionResult
    {
        public string TopString { get; internal set; }
    }

    /// <summary>
    /// Like the real one on a system without a recogniser, this cannot be created.
    /// </summary>
    public class RecognizerContext : IDisposable
    {
        public RecognizerContext() { throw new InvalidOperationException("No default handwriting recognizer is installed."); }
        public Strokes Strokes { get; set; }
        public RecognitionResult Recognize(out RecognitionStatus status) { status = RecognitionStatus.NoDefaultRecognizer; return null; }
        public void Dispose() { }
    }
}
