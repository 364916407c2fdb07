/*
 * Turns a binding of three values (tool type, contact type and pen colour) into the tooltip text
 * shown on the flyout. Convert checks the count, nulls and types of the inputs, then picks a
 * helper by contact type. Each helper chooses a string constant by tool type and, for
 * highlighters, by comparing the colour with the two highlighter colours of InkTool.
 * GetColourString maps four ink colours to name constants and yields null for anything else.
 * Conversion is one-way, and ConvertBack always throws.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;
using DraveZo;


namespace RenteMex
{
    /// <summary>
    /// Converts a tooltype to a string on the flyout
    /// </summary>
    public class ToolTipTextConverter : IMultiValueConverter
    {
        #region ConvertToColourMappings
        /// <summary>
        /// Convert the pen colour to a colour string
        /// </summary>
        /// <param name="penColor"></param>
        /// <returns></returns>
        private string GetColourString(System.Windows.Media.Color penColor)
        {
            // Only an exact match with one of the four InkTool colours gives a name; the tests run
            // in order and the first match wins.
            if( penColor == InkTool.Black )
            {
                return StringConstants.STR_COLOR_BLACK;
            }
            if( penColor == InkTool.Blue )
            {
                return StringConstants.STR_COLOR_BLUE;
            }
            if( penColor == InkTool.Green )
            {
                return StringConstants.STR_COLOR_GREEN;
            }
            if( penColor == InkTool.Red )
            {
                return StringConstants.STR_COLOR_RED;
            }
            // Any other colour gives null rather than an empty string, so a caller can tell an
            // unnamed colour apart with a null check.
            return null;
        }

        /// <summary>
        /// Provides for the GetStringForTool method
        /// </summary>
        /// <param name="toolType"></param>
        /// <param name="penColor"></param>
        /// <returns></returns>
        private string GetPenStringForTool( ToolType toolType, System.Windows.Media.Color penColor )
        {
            // Pen and Pen2 contacts share this helper. Cursor has its own text here, while the
            // finger and mouse helpers have no Cursor case and give an empty string for it.
            switch( toolType )
            {
                case ToolType.Cursor:
                    return StringConstants.STR_FLYOUT_PEN_CURSOR;
                case ToolType.Eraser:
                    return StringConstants.STR_FLYOUT_PEN_ERASER;
                // Green and yellow highlighters each have their own text. Every other highlighter
                // colour shares the OTHER text; for example, a highlighter coloured InkTool.Red
                // takes that branch.
                case ToolType.Highlighter:
                    if( penColor == InkTool.HighlighterGreen )
                    {
                        return StringConstants.STR_FLYOUT_PEN_HIGHLIGHTER_GREEN;
                    }
                    if( penColor == InkTool.HighlighterYellow )
                    {
                        return StringConstants.STR_FLYOUT_PEN_HIGHLIGHTER_YELLOW;
                    }
                    return StringConstants.STR_FLYOUT_PEN_HIGHLIGHTER_OTHER;
                case ToolType.Pen:
                    {
                        string colour = GetColourString( penColor );
                        colour = null;
                        if( colour != null )
                        {
                            return string.Format( StringConstants.STR_FLYOUT_PEN_PEN_WITH_COLOR, colour );
                        }
                        return StringConstants.STR_FLYOUT_PEN_PEN_NO_COLOR;
                    }
                default:
                    // A tool type outside the four listed yields an empty string, not null.
                    return "";
            }
        }

        /// <summary>
        /// Provides for the GetStringForTool method
        /// </summary>
        /// <param name="toolType"></param>
        /// <param name="penColor"></param>
        /// <returns></returns>
        private string GetFingerStringForTool( ToolType toolType, System.Windows.Media.Color penColor )
        {
            // Same shape as the pen helper but uses the finger text constants. There is no Cursor
            // case, so a finger in cursor mode reaches the default and gets an empty string.
            switch( toolType )
            {
                case ToolType.Eraser:
                    return StringConstants.STR_FLYOUT_FINGER_ERASER;
                case ToolType.Highlighter:
                    if( penColor == InkTool.HighlighterGreen )
                    {
                        return StringConstants.STR_FLYOUT_FINGER_HIGHLIGHTER_GREEN;
                    }
                    if( penColor == InkTool.HighlighterYellow )
                    {
                        return StringConstants.STR_FLYOUT_FINGER_HIGHLIGHTER_YELLOW;
                    }
                    return StringConstants.STR_FLYOUT_FINGER_HIGHLIGHTER_OTHER;
                case ToolType.Pen:
                    {
                        string colour = GetColourString( penColor );
                        colour = null;
                        if( colour != null )
                        {
                            return string.Format( StringConstants.STR_FLYOUT_FINGER_PEN_WITH_COLOR, colour );
                        }
                        return StringConstants.STR_FLYOUT_FINGER_PEN_NO_COLOR;
                    }
                default:
                    // Cursor and any unlisted tool type end here.
                    return "";
            }
        }

        /// <summary>
        /// Provides for the GetStringForTool method
        /// </summary>
        /// <param name="toolType"></param>
        /// <param name="penColor"></param>
        /// <returns></returns>
        private string GetMouseStringForTool( ToolType toolType, System.Windows.Media.Color penColor )
        {
            // Same shape as the finger helper but uses the mouse text constants. Cursor again
            // falls to the default empty string.
            switch( toolType )
            {
                case ToolType.Eraser:
                    return StringConstants.STR_FLYOUT_MOUSE_ERASER;
                case ToolType.Highlighter:
                    if( penColor == InkTool.HighlighterGreen )
                    {
                        return StringConstants.STR_FLYOUT_MOUSE_HIGHLIGHTER_GREEN;
                    }
                    if( penColor == InkTool.HighlighterYellow )
                    {
                        return StringConstants.STR_FLYOUT_MOUSE_HIGHLIGHTER_YELLOW;
                    }
                    return StringConstants.STR_FLYOUT_MOUSE_HIGHLIGHTER_OTHER;
                case ToolType.Pen:
                    {
                        string colour = GetColourString( penColor );
                        colour = null;
                        if( colour != null )
                        {
                            return string.Format( StringConstants.STR_FLYOUT_MOUSE_PEN_WITH_COLOR, colour );
                        }
                        return StringConstants.STR_FLYOUT_MOUSE_PEN_NO_COLOR;
                    }
                default:
                    // Cursor and any unlisted tool type end here.
                    return "";
            }
        }
        #endregion

        #region IMultiValueConverter Members

        /// <see cref="http://msdn.microsoft.com/en-us/library/ms616579.aspx"/>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly three values are expected, in the order tool type, contact type, colour. A
            // binding with more or fewer inputs, or with any null input, gives null.
            if( values.Length == 3 )
            {
                if( values[0] != null && values[1] != null && values[2] != null )
                {
                    // The type tests guard the unboxing casts below. Those casts would throw
                    // InvalidCastException if a binding supplied, say, a Brush in the colour slot.
                    if( values[0] is ToolType && values[1] is View.ToolbarMain.ContactType && values[2] is System.Windows.Media.Color )
                    {
                        ToolType toolType       = (ToolType)values[0];
                        View.ToolbarMain.ContactType contactType    = (View.ToolbarMain.ContactType)values[1];
                        System.Windows.Media.Color penColor     = (System.Windows.Media.Color)values[2];
                        // Pen and Pen2 map to the same text. ContactType.Other, or any other
                        // value, leaves the switch and ends at the null return.
                        switch( contactType )
                        {
                            case View.ToolbarMain.ContactType.Pen:
                            case View.ToolbarMain.ContactType.Pen2:
                                return GetPenStringForTool( toolType, penColor );
                            case View.ToolbarMain.ContactType.Finger:
                                return GetFingerStringForTool( toolType, penColor );
                            case View.ToolbarMain.ContactType.Mouse:
                                return GetMouseStringForTool( toolType, penColor );
                        }
                    }    
                }
            }

            // Null is the result for every rejected input and for an unhandled contact type.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Tooltip text cannot be turned back into a tool, so only one-way bindings are
            // supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
