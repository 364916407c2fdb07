/*
 * Reads toolbar, skin and video settings through Settings.GetSettingValue, optionally against a
 * supplied IRegistry, and turns them into toolbar and install decisions. It also defines WPF
 * extension helpers and InkTool, which describes a pen, highlighter, eraser or selection tool.
 * GetToolbarStateFromSettings combines IsCorporateInstall and HideToolbarsForVideo with the raw
 * ToolbarMode and ShowForegroundOnly values. InkTool objects are built from tool XML by FromXML or
 * set up by the Set methods, and Equals compares them with rules that differ per tool type.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraveZo
{
    public class SettingsHelper
    {
        /// <summary>
        /// Starts from the stored ToolbarMode, or ShowAlways when that setting is missing or not an
        /// int. A corporate install with no attached board switches to ShowIfForeground when
        /// ShowForegroundOnly is 1. Finally, a ShowAlways result becomes ShowTemporary if the video
        /// check is on and HideToolbarsForVideo is true. Example: a non-corporate install with no
        /// ToolbarMode and no video setting gives ShowAlways, then ShowTemporary, because a missing
        /// video setting counts as true. A corporate install without a board and ShowForegroundOnly
        /// 1 gives ShowIfForeground and skips the video step.
        /// </summary>
        public static ToolbarState GetToolbarStateFromSettings(bool bHasAttachedBoard, bool bCheckVideoSetting = true, IRegistry reg = null)
        {
            ToolbarState toolbarState = ToolbarState.ShowAlways;
            bool corporateInstall = IsCorporateInstall(reg);
            ToolbarState toolbarMode = ToolbarState.ShowAlways;
            object settingValue = Settings.GetSettingValue(null, "ToolbarMode", reg);
            if (settingValue != null && settingValue is int)
            {
                try
                {
                    // Casting an int to an enum does not check that the value is a defined member,
                    // so an unknown number passes through as is.
                    toolbarMode = (ToolbarState)(int)settingValue;
                }
                catch (Exception)
                {
                }
            }
            if (corporateInstall && !bHasAttachedBoard)
            {
                settingValue = Settings.GetSettingValue(null, "ShowForegroundOnly", reg);
                if (settingValue != null && settingValue is int && (int)settingValue == 1)
                {
                    toolbarState = ToolbarState.ShowIfForeground;
                }
                else
                {
                    toolbarState = toolbarMode;
                }
            }
            else
            {
                toolbarState = toolbarMode;
            }
            // Only ShowAlways is downgraded; any other mode is returned unchanged.
            if (bCheckVideoSetting && toolbarState == ToolbarState.ShowAlways && HideToolbarsForVideo(reg))
            {
                toolbarState = ToolbarState.ShowTemporary;
            }
            return toolbarState;
        }

        public static bool IsMPPEInstalledAndActivated(bool bForceRecheck = false)
        {
            // The activation check runs only when the install check is true, because && stops at
            // the first false.
            return TellaLin.IsMeetingProPEInstalled() && TornerenUtils.GetInstance().IsMPPEActivated(bForceRecheck);
        }

        public static bool IsCorporateInstall(IRegistry reg = null)
        {
            bool corporateInstall = false;
            // An int SkinTypeOverride decides outright, even when it names a skin other than
            // Corporate. Only when it is absent does the answer fall back to whether either
            // MeetingPro variant is installed.
            object settingValue = Settings.GetSettingValue(null, "SkinTypeOverride", reg);
            if (settingValue != null && settingValue is int)
            {
                SkinType skinType = (SkinType)settingValue;
                corporateInstall = skinType == SkinType.Corporate;
            }
            else
            {
                corporateInstall = TellaLin.IsMeetingProInstalled() || TellaLin.IsMeetingProPEInstalled();
            }
            return corporateInstall;
        }

        public static bool HideToolbarsForVideo(IRegistry reg = null)
        {
            object settingValue = Settings.GetSettingValue(null, "HideToolbarsForVideo", reg);
            // Anything but an int 0, including a missing setting, means hide.
            if (settingValue != null && settingValue is int && (int)settingValue == 0)
            {
                return false;
            }
            return true;
        }

        public static bool IsAlwaysOn(IRegistry reg = null)
        {
            // Reads the same ShowForegroundOnly key as GetToolbarStateFromSettings but tests for 0
            // instead of 1. A missing value or any int other than 0 returns true, so a value of 2
            // gives true here while not selecting ShowIfForeground there.
            object settingValue = Settings.GetSettingValue(null, "ShowForegroundOnly", reg);
            if (settingValue != null && settingValue is int && (int)settingValue == 0)
            {
                return false;
            }
            return true;
        }
    }

    public static class VelleVioExtensions
    {
        /// <summary>
        /// Merges the dictionary from XAMLHelpers into the element's resources and reports whether
        /// one was found; with no dictionary the element is left untouched.
        /// </summary>
        public static bool AddSkinnedResource(this System.Windows.FrameworkElement element, String assemblyName, String resourcePrefix, bool shouldSkin = true)
        {
            bool resourceFound = false;
            var dict = XAMLHelpers.GetDictionary(assemblyName, resourcePrefix, shouldSkin);
            if(dict != null)
            {
                element.Resources.MergedDictionaries.Add(dict);
                resourceFound = true;
            }

            return resourceFound;
        }
        /// <summary>
        /// Euclidean distance; for (0,0) and (3,4) it returns 5.
        /// </summary>
        public static double DistanceFrom(this System.Windows.Point pt1, System.Windows.Point pt2)
        {
            return Math.Sqrt(((pt1.X - pt2.X) * (pt1.X - pt2.X)) + ((pt1.Y - pt2.Y) * (pt1.Y - pt2.Y)));
        }
    }
    /// <summary>
    /// Describes one ink tool: which kind it is and the settings that kind uses. Fields for other
    /// kinds keep their values, so a pen tool still carries a highlighter color.
    /// </summary>
    public class InkTool
    {
        public enum InkEraserSize
        {
            /// <summary>
            /// Each size has three names with the same value, so Small, SMALL and EraserSmall are
            /// equal.
            /// </summary>
            Small = 0, SMALL = Small, EraserSmall = Small, Medium = 1, MEDIUM = Medium, EraserMedium = Medium, Large = 2, LARGE = Large, EraserLarge = Large, Other = 3
        };

        public static Int32 HighlighterWidthConst = 21;
        public static System.Windows.Media.Color Green = System.Windows.Media.Color.FromRgb(0, 0x93, 0);
        public static System.Windows.Media.Color Red = System.Windows.Media.Colors.Red;
        public static System.Windows.Media.Color Blue = System.Windows.Media.Colors.Blue;
        public static System.Windows.Media.Color Black = System.Windows.Media.Colors.Black;
        public static System.Windows.Media.Color HighlighterYellow = System.Windows.Media.Colors.Yellow;
        public static System.Windows.Media.Color HighlighterGreen = System.Windows.Media.Colors.Lime;

        /// <summary>
        /// The defaults give a tool of type Other with a black pen of width 1, a yellow highlighter
        /// of width 21 and eraser size Other; CreationTimestamp records when the object was made.
        /// </summary>
        public InkTool()
        {
            ToolType = DraveZo.ToolType.Other;
            PenColor = Black;
            PenWidth = 1;
            CalligraphicInk = false;
            HighLighterColor = HighlighterYellow;
            HighLighterWidth = HighlighterWidthConst;
            EraserSize = InkEraserSize.Other;
            this.CreationTimestamp = DateTime.Now;
            this.Mode = "";
            this.DashArray = null;
            this.Opacity = 1;
            this.MarkerStart = "";
            this.MarkerEnd = "";
        }

        /// <summary>
        /// Copies every setting except Mode, which keeps the constructor's empty string, and
        /// CreationTimestamp, which is set to now. DashArray gets a new list, so changing one
        /// tool's dashes leaves the other's alone.
        /// </summary>
        public InkTool Clone()
        {
            InkTool tool = new InkTool();
            tool.ToolType = this.ToolType;
            tool.PenColor = this.PenColor;
            tool.PenWidth = this.PenWidth;
            tool.CalligraphicInk = this.CalligraphicInk;
            tool.HighLighterColor = this.HighLighterColor;
            tool.HighLighterWidth = this.HighLighterWidth;
            tool.EraserSize = this.EraserSize;
            tool.CreationTimestamp = DateTime.Now;
            tool.DashArray = this.DashArray != null ? new List<double>(this.DashArray) : null;
            tool.Opacity = this.Opacity;
            tool.MarkerStart = MarkerStart;
            tool.MarkerEnd = MarkerEnd;
            return tool;
        }

        /// <summary>
        /// Highlighters report HighLighterColor; every other type, eraser and pointer included,
        /// reports PenColor.
        /// </summary>
        public System.Windows.Media.Color GetColor()
        {
            if (this.ToolType == ToolType.MarkerHighlighter)
            {
                return this.HighLighterColor;
            }
            return this.PenColor;
        }

        /// <summary>
        /// Each read builds a new instance, so two reads never return the same object.
        /// </summary>
        public static InkTool SelectionTool
        {
            get
            {
                InkTool tool = new InkTool();
                tool.SetSelectionTool();
                return tool;
            }
        }

        public static InkTool DefaultEraserTool
        {
            get
            {
                InkTool tool = new InkTool();
                tool.SetEraserTool(InkEraserSize.Medium);
                return tool;
            }
        }

        /// <summary>
        /// Picks the type from the start of the XML: "&lt;no_tool" gives the pointer, "&lt;erase"
        /// the eraser, "&lt;polyline" the pen, and anything else Other. Null or empty input returns
        /// null. ToolManagerHelper then reads the pen settings or the eraser width.
        /// </summary>
        public static InkTool FromXML(String toolXml)
        {
            if (String.IsNullOrEmpty(toolXml))
            {
                return null;
            }
            InkTool tool = new InkTool();
            if (toolXml.StartsWith("<no_tool"))
            {
                tool.ToolType = ToolType.MarkerPointer;
            }
            else if (toolXml.StartsWith("<erase"))
            {
                tool.ToolType = ToolType.MarkerEraser;
            }
            else if (toolXml.StartsWith("<polyline"))
            {
                tool.ToolType = ToolType.MarkerPen;
            }
            else
            {
                tool.ToolType = ToolType.Other;
            }
            tool.Mode = ToolManagerHelper.GetToolMetaDataMode(toolXml);
            if (tool.ToolType == ToolType.MarkerPen || tool.ToolType == ToolType.MarkerHighlighter)
            {
                System.Windows.Media.Color color = System.Windows.Media.Colors.Black;
                // Black and width 2 are the values kept if GetPenOptionsFromToolChange leaves
                // these ref arguments unchanged.
                Int32 size = 2;
                bool highlighter = false;
                bool calligraphic = false;
                Dictionary<string, object> typedAttributes = new Dictionary<string, object>();

                ToolManagerHelper.GetPenOptionsFromToolChange(toolXml, ref color, ref size,
                    ref highlighter, ref calligraphic, ref typedAttributes);
                // A highlighter flag turns the tool into MarkerHighlighter and forces calligraphic
                // off, while PenColor stays black from the constructor.
                if (highlighter)
                {
                    tool.ToolType = ToolType.MarkerHighlighter;
                    tool.HighLighterColor = color;
                    tool.CalligraphicInk = false;
                }
                else
                {
                    tool.PenColor = color;
                    tool.CalligraphicInk = calligraphic;
                }
                // The size goes to PenWidth in both branches, so a highlighter parsed here keeps
                // HighLighterWidth at 21.
                tool.PenWidth = size;
                if (typedAttributes != null && typedAttributes.Count > 0)
                {
                    if (typedAttributes.ContainsKey("stroke-dasharray"))
                    {
                        // These casts throw InvalidCastException if a stored value has another
                        // type, for example opacity held as a string.
                        tool.DashArray = (List<double>)typedAttributes["stroke-dasharray"];
                    }
                    if (typedAttributes.ContainsKey("opacity"))
                    {
                        tool.Opacity = (Double)typedAttributes["opacity"];
                    }
                    if (typedAttributes.ContainsKey("marker-start"))
                    {
                        tool.MarkerStart = (String)typedAttributes["marker-start"];
                    }
                    if (typedAttributes.ContainsKey("marker-end"))
                    {
                        tool.MarkerEnd = (String)typedAttributes["marker-end"];
                    }
                }
            }
            else if (tool.ToolType == ToolType.MarkerEraser)
            {
                tool.EraserSize = ToolManagerHelper.GetInkToolEraserSizeFromSB(ToolManagerHelper.GetEraserWidthFromToolChange(toolXml));
            }
            return tool;
        }

        public ToolType ToolType { get; set; }

        public System.Windows.Media.Color PenColor { get; set; }
        public Int32 PenWidth { get; set; }
        public Boolean CalligraphicInk { get; set; }

        public System.Windows.Media.Color HighLighterColor { get; set; }
        public InkEraserSize EraserSize { get; set; }
        public Int32 HighLighterWidth { get; set; }
        public DateTime CreationTimestamp { get; set; }
        public String Mode { get; set; }
        public List<double> DashArray { get; set; }
        public double Opacity { get; set; }
        public String MarkerStart { get; set; }
        public String MarkerEnd { get; set; }

        public void SetSelectionTool()
        {
            this.ToolType = ToolType.MarkerPointer;
        }

        public void SetPenTool(System.Windows.Media.Color penColor, Int32 penWidth, bool isCalligraphic)
        {
            this.ToolType = ToolType.MarkerPen;
            this.PenColor = penColor;
            this.PenWidth = penWidth;
            this.CalligraphicInk = isCalligraphic;
        }

        public void SetHighlighterTool(System.Windows.Media.Color highlighterColor)
        {
            this.ToolType = ToolType.MarkerHighlighter;
            this.HighLighterColor = highlighterColor;
            HighLighterWidth = HighlighterWidthConst;
        }

        public void SetEraserTool(InkEraserSize eraserSize)
        {
            this.ToolType = ToolType.MarkerEraser;
            this.EraserSize = eraserSize;
        }

        public void SetCalligraphicInk(Boolean bCalligraphic)
        {
            this.ToolType = ToolType.MarkerPen;
            this.CalligraphicInk = bCalligraphic;
        }


        /// <summary>
        /// Compares by the other tool's type and only the settings that type uses. Pointers always
        /// match each other; pens compare color, width, calligraphic flag, opacity and dash
        /// pattern; highlighters compare only color; erasers compare only size. Mode, markers and
        /// timestamp are ignored. Any other type, including Other, never equals anything, not even
        /// itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is InkTool))
            {
                return false;
            }
            InkTool comp = (obj as InkTool);
            switch (comp.ToolType)
            {
                case ToolType.MarkerPointer:
                    if (this.ToolType == ToolType.MarkerPointer)
                    {
                        return true;
                    }
                    break;
                case ToolType.MarkerPen:
                    if (this.ToolType == ToolType.MarkerPen
                        && this.PenColor == comp.PenColor && this.PenWidth == comp.PenWidth
                        && this.CalligraphicInk == comp.CalligraphicInk && this.Opacity == comp.Opacity)
                    {
                        // Two null dash arrays match, but a null array and an empty list do not.
                        if ((this.DashArray == null && comp.DashArray == null)
                            || (this.DashArray != null && comp.DashArray != null && this.DashArray.SequenceEqual(comp.DashArray)))
                        {
                            return true;
                        }
                    }
                    break;
                case ToolType.MarkerHighlighter:
                    if (this.ToolType == ToolType.MarkerHighlighter && this.HighLighterColor == comp.HighLighterColor)
                    {
                        return true;
                    }
                    break;
                case ToolType.MarkerEraser:
                    if (this.ToolType == ToolType.MarkerEraser && this.EraserSize == comp.EraserSize)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Every instance returns the hash of one fixed string, so tools that Equals calls equal
        /// always hash alike, whichever fields were compared.
        /// </summary>
        public override int GetHashCode()
        {
            String key = "null";
            return key.GetHashCode();
        }
    }
}
