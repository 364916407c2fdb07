using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Ink;
using DraveZo;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("VelleVio.Tests")]

namespace VellaNia
{
    /// <summary>
    /// The selection buttons: the stroke control's Delete, InsertAsText and SelectMultiple, the
    /// drag handle and the context menu button.
    /// </summary>
    public enum StrokeControlButtonType
    {
        None,
        Delete,
        InsertAsText, Text = InsertAsText, RecogText = InsertAsText,
        Cut, Clip = Cut,
        SelectMultiple, Select = SelectMultiple, MarqueeSelect = SelectMultiple,
        Context, ContextMenu = Context,
        Drag,
        Recognition,
    }

    /// <summary>
    /// Where recognised text goes: below the selection (its button) or where the menu was clicked.
    /// </summary>
    public enum InsertAsTextOptionType
    {
        InsertAsText, convertToAsciiText = InsertAsText,
        InsertAsTextFromMenu,
    }

    /// <summary>
    /// The handle at a selection's corner by which its strokes are dragged.
    /// </summary>
    public class DragControl : Border
    {
        public DragControl()
        {
            Width = 24;
            Height = 24;
            CornerRadius = new CornerRadius(12);
            Background = Brushes.White;
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            Cursor = Cursors.SizeAll;
        }
    }

    /// <summary>
    /// A monitor and its bounds in device pixels.
    /// </summary>
    internal class ScreenInfo
    {
        public Rect Bounds { get; private set; }

        public static IEnumerable<ScreenInfo> AllScreens
        {
            get
            {
                return System.Windows.Forms.Screen.AllScreens.Select(s => new ScreenInfo { Bounds = new Rect(s.Bounds.X, s.Bounds.Y, s.Bounds.Width, s.Bounds.Height) });
            }
        }
    }

    public class HWRException : Exception
    {
        public HWRException(string message, Exception inner = null) : base(message, inner) { }
    }

    /// <summary>
    /// Handwriting recognition of strokes through the system's default recogniser.
    /// </summary>
    public class HWRUtils
    {
        private static readonly HWRUtils _instance = new HWRUtils();

        public static HWRUtils GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// True when a handwriting recogniser is installed.
        /// </summary>
        public bool Available
        {
            get
            {
                try
                {
                    return new Recognizers().Count > 0;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the best text for the strokes, in their order; throws HWRException on failure.
        /// </summary>
        public string RecognizeStrokes(List<InkBase> strokes)
        {
            try
            {
                Microsoft.Ink.Ink ink = new Microsoft.Ink.Ink();
                foreach (InkBase stroke in strokes)
                {
                    Point[] points = stroke.TransformedPoints;
                    if (points != null)
                    {
                        ink.CreateStroke(PointHelper.PointsToDrawingPoints(points));
                    }
                }

                using (RecognizerContext context = new RecognizerContext())
                {
                    context.Strokes = ink.Strokes;
                    RecognitionStatus status;
                    RecognitionResult result = context.Recognize(out status);
                    if (status != RecognitionStatus.NoError || result == null)
                    {
                        throw new HWRException("Recognition failed: " + status);
                    }
                    return result.TopString;
                }
            }
            catch (HWRException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HWRException("Recognition failed", e);
            }
        }
    }
}
