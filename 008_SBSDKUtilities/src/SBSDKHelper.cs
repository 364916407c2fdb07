using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using SBSDKProxyCommon;
using DraveZo;
using TorneNex;
using System.Management;
using Media = System.Windows.Media;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Rectangle = System.Drawing.Rectangle;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Controls;
using System.Xml;
using System.ServiceModel;
using Microsoft.Win32;

namespace SBSDKUtilities
{
    public partial class SBSDKHelper : Window
    {
        private const int VER_NT_WORKSTATION = 0x00000001;
        /// <summary>
        /// Marker text for calligraphic ink in tool XML.
        /// </summary>
        private const string calligraphicXML = "class=\"calligraphicink\"";

        /// <summary>
        /// Gets an integer representing a message, so that all interested parties
        /// will register for this same message ID in the OS.
        /// </summary>
        private int SBSDKMessageID = RegisterWindowMessageA("SBSDK_NEW_MESSAGE");

        private SBSDKProxyClient proxyClient = null;

        // tool XML strings - indexes directly into ToolType
        // note that selection, pen and eraser are mutually exclusive
        // but highlighter is controlled by a separate attribute
        private string[] toolXml = new string[3] {
            "<no_tool />",                      // ToolType.Selection,
            "<polyline stroke-width=\"3\"/>",   // ToolType.Pen,
            "<eraser_tool stroke-width=\"30\"/>"// ToolType.Eraser
        };

        /// <summary>
        /// Values must stay 0..2 for Selection, Pen and Eraser because toolXml is indexed by them;
        /// Highlighter (3) has no entry there and would index past the array.
        /// </summary>
        public enum ToolType
        {
            Selection = 0, Cursor = Selection, SBSDK_TT_None = Selection, eNoPen = Selection,
            Pen = 1, SBSDK_TT_Pen = Pen, ePen = Pen,
            Eraser = 2, SBSDK_TT_Eraser = Eraser, eEraserPen = Eraser,
            Highlighter = 3, SBSDK_TT_Highlighter = Highlighter, eDashedPen = Highlighter
        };
        public event PointerTypeChangeHandler PointerTypeChanged;

        public SBSDKHelper()
        {
            InitializeComponent();
            // Only the most recently constructed helper is kept in Instance.
            Instance = this;
            // Disconnecting on close ends the proxy connection with the window, so the driver
            // service is not left holding a dead client.
            Closing += new System.ComponentModel.CancelEventHandler(SBSDKHelper_Closing);
        }

        void SBSDKHelper_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DisConnectProxy();
        }

        /// <summary>
        /// WPF windows need an STA thread, so the helper window must be created on a thread started
        /// here.
        /// </summary>
        public static void StartSTAThread(ThreadStart del)
        {
            Thread newThread = new Thread(del);
            newThread.SetApartmentState(ApartmentState.STA);
            newThread.Start();
        }
        public static void StartSTAThread(ParameterizedThreadStart del, Object obj)
        {
            Thread newThread = new Thread(del);
            newThread.SetApartmentState(ApartmentState.STA);
            newThread.Start(obj);
        }

        public static SBSDKHelper Instance = null;

        /// <summary>
        /// True only when the proxy client was created; it says nothing about whether a board is
        /// attached.
        /// </summary>
        public bool Init()
        {
            InitializeSBSDKProxyClient();
            return (proxyClient != null);
        }

        /// <summary>
        /// Connects to TaldaTor for the tool changes, with this window as the one attached, which
        /// gives the instance SetSBSDKTool sets the tool on.
        /// </summary>
        private void InitializeSBSDKProxyClient()
        {
            try
            {
                proxyClient = new SBSDKProxyClient();
                proxyClient.OnXMLToolChanged += SbsdkEvents_OnXMLToolChange;
                proxyClient.AttachHWND(new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle());
            }
            catch (Exception ex)
            {
                Logger.LogException("SBSDKHelper:InitializeSBSDKProxyClient", ex);
                proxyClient = null;
            }
        }


        /// <summary>
        /// Checks for an attached board
        /// </summary>
        /// <returns>True if there is a board attached, false if not</returns>
        public bool HasAttachedBoard()
        {
            // Any proxy failure, including a null client before Init, is reported as no board
            // attached.
            try
            {
                return proxyClient.HasAttachedBoard();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Handler for changes in the tool type
        /// </summary>
        /// <param name="iBoardNumber">Board which is reporting the change</param>
        /// <param name="bstrXMLTool">XML string describing the change</param>
        void SbsdkEvents_OnXMLToolChange(int iBoardNumber, string bstrXMLTool)
        {
            // Read before the null check because the parser itself returns -1 on null or empty
            // XML.
            int pointerID = GetPointerIDFromToolchange(bstrXMLTool);
            if (string.IsNullOrEmpty(bstrXMLTool))
            {
                return;
            }
            // Only the leading element decides the tool: "<no_tool" maps to Selection, "<eraser"
            // to Eraser, "<polyline" to Pen or Highlighter; any other prefix changes nothing and
            // raises no event.
            if (bstrXMLTool.StartsWith("<no_tool"))
            {
                // The toolchange "<no_tool /><tool_meta_data pointer_id="x" pointer_type="pen" /><tool win_contact="0" flags="1" />" 
                // is sent when "up" on the board occurs.
                // This message is swallowed if the contact is "up" and the contact ID is 0x00.

                if (bstrXMLTool.Contains("tool contact") && pointerID != -1)
                {
                    // The low byte of the pointer id is the contact id; e.g. pointer id 0x0300
                    // gives contact 0x00 and the message is dropped, 0x0301 gives 0x01 and is
                    // kept.
                    int contactID = pointerID & 0xff;
                    if (contactID == 0x00)
                    {
                        // skipping
                        return;
                    }
                }


                m_lastToolType = SBSDKHelper.ToolType.Selection;
                if (PointerTypeChanged != null)
                {
                    PointerTypeChanged(iBoardNumber, pointerID, m_lastToolType, Color.Black, false);
                }
            }
            else if (bstrXMLTool.StartsWith("<eraser"))
            {
                m_lastToolType = SBSDKHelper.ToolType.Eraser;
                if (PointerTypeChanged != null)
                {
                    PointerTypeChanged(iBoardNumber, pointerID, m_lastToolType, Color.Black, false);
                }
            }
            else if (bstrXMLTool.StartsWith("<polyline"))
            {
                // check for highlighter
                if (IsToolHighLighter(bstrXMLTool))
                {
                    m_lastToolType = SBSDKHelper.ToolType.Highlighter;
                }
                else
                {
                    m_lastToolType = SBSDKHelper.ToolType.Pen;
                }
                if (PointerTypeChanged != null)
                {
                    // Color comes from the polyline "stroke" attribute; black when it is absent.
                    PointerTypeChanged(iBoardNumber, pointerID, m_lastToolType, GetPenColorFromToolChange(bstrXMLTool), false);
                }
            }
        }

        public void DisConnectProxy()
        {
            if (proxyClient != null)
            {
                proxyClient.Disconnect();
            }
        }

        private SBSDKHelper.ToolType m_lastToolType = SBSDKHelper.ToolType.Selection;
        
        /// <summary>
        /// Checks whether the current tool is a 'highlighter' tool which is determined by the presence
        /// of a non-zero "hilighter" attribute in the polyline portion of the SBSDK ToolChange XML
        /// </summary>
        /// <param name="toolChangeXML">The SBSDK ToolChange XML</param>
        /// <returns>True if this is a highlighter</returns>
        public static bool IsToolHighLighter(string toolChangeXML)
        {
            bool bRet = false;

            if (string.IsNullOrEmpty(toolChangeXML))
            {
                return bRet;
            }
            XmlDocument xmlDoc = new XmlDocument();
            // Tool XML arrives as several sibling elements with no single root, so it is wrapped
            // in a root element before XPath can address it; malformed XML makes InnerXml throw to
            // the caller.
            xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");

            XmlDocumentFragment docFragment = xmlDoc.CreateDocumentFragment();
            docFragment.InnerXml = toolChangeXML;

            xmlDoc.DocumentElement.AppendChild(docFragment);

            //
            // Check for highlighter value - if exists and is 1, then this pen is set to the highlighter color.
            //
            XmlNode node = xmlDoc.SelectSingleNode("/SMARTToolChange/polyline");
            if (node != null)
            {
                XmlAttributeCollection htmlAttributes = (XmlAttributeCollection)node.Attributes;
                XmlAttribute attr = (XmlAttribute)htmlAttributes.GetNamedItem("hilighter");
                if (attr != null)
                {
                    string strHighlighterValue = attr.Value;
                    int highlighterValue = 0;
                    bool retVal = int.TryParse(strHighlighterValue, out highlighterValue);
                    if (retVal)
                    {
                        if (highlighterValue == 1)
                        {
                            bRet = true;
                        }
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Gets the pen color set in the toolchange XML
        /// </summary>
        /// <param name="toolChangeXML">The SBSDK ToolChange XML</param>
        /// <returns>The specified color</returns>
        public static Color GetPenColorFromToolChange(string toolChangeXML)
        {
            Color ret = System.Drawing.Color.Black;

            if (string.IsNullOrEmpty(toolChangeXML))
            {
                return ret;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");

            XmlDocumentFragment docFragment = xmlDoc.CreateDocumentFragment();
            docFragment.InnerXml = toolChangeXML;

            xmlDoc.DocumentElement.AppendChild(docFragment);

            XmlNode node = xmlDoc.SelectSingleNode("/SMARTToolChange/polyline");
            if (node != null)
            {
                XmlAttributeCollection htmlAttributes = (XmlAttributeCollection)node.Attributes;
                XmlAttribute attr = (XmlAttribute)htmlAttributes.GetNamedItem("stroke");
                if (attr != null)
                {
                    string strColor = attr.Value;
                    string orgstrColor = strColor;

                    ret = System.Drawing.ColorTranslator.FromHtml(orgstrColor);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns true if the toolChangeXML is a hardware pen
        /// </summary>
        public static bool IsHardwarePenToolChange(string toolChangeXML)
        {
            bool ret = false;

            if (string.IsNullOrEmpty(toolChangeXML))
            {
                return false;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");

            XmlDocumentFragment docFragment = xmlDoc.CreateDocumentFragment();
            docFragment.InnerXml = toolChangeXML;

            xmlDoc.DocumentElement.AppendChild(docFragment);

            XmlNode node = xmlDoc.SelectSingleNode("/SMARTToolChange/polyline");
            if (node != null)
            {
                // determine if a toolchange message with a polyline element and NO meta element is a hardware pen.
                XmlNode meta = xmlDoc.SelectSingleNode("/SMARTToolChange/meta");
                if (meta == null)
                {
                    ret = true;
                }
            }
            return ret;
        }




        [DllImport("kernel32.dll", EntryPoint = "GetVersionEx")]
        private static extern bool GetVersionEx(
            ref OSVERSIONINFOEX osVersionInfo
        );

        /// <summary>
        /// Returns true if Windows XP, false if not
        /// </summary>
        /// <returns>Bool</returns>
        public static bool IsWindowsXP()
        {
            OperatingSystem oSVersion = Environment.OSVersion;
            // Windows XP is NT 5.1.
            bool Win = (oSVersion.Platform == PlatformID.Win32NT && oSVersion.Version.Major == 5 && oSVersion.Version.Minor == 1);
            if (!Win)
            {
                OSVERSIONINFOEX ex;
                ex = new OSVERSIONINFOEX();
                ex.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
                if (GetVersionEx(ref ex))
                {
                    // NT 5.2 is also XP when the product type is workstation (the 64-bit edition),
                    // since 5.2 servers share that version number.
                    return oSVersion.Version.Major == 5 && oSVersion.Version.Minor == 2 && ex.wProductType == VER_NT_WORKSTATION;
                }
            }
            return Win;
        }

        /// <summary>
        /// Returns a registered message id using RegisterWindowMessage
        /// </summary>
        /// <param name="lpString">The string associated with the message</param>
        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessageA")]
        public static extern int RegisterWindowMessageA([MarshalAs(UnmanagedType.LPStr)] string lpString);

        /// <summary>
        /// Field order and sizes follow the native OSVERSIONINFOEX layout; reordering fields breaks
        /// the GetVersionEx marshaling.
        /// </summary>
        private struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// This method gets the pointer ID from the tool change xml.
        /// </summary>
        public static int GetPointerIDFromToolchange(string toolChangeXML)
        {
            int pointerID = -1;

            if (string.IsNullOrEmpty(toolChangeXML))
            {
                
                return pointerID;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");

            XmlDocumentFragment docFragment = xmlDoc.CreateDocumentFragment();
            docFragment.InnerXml = toolChangeXML;

            xmlDoc.DocumentElement.AppendChild(docFragment);

            XmlNode node = xmlDoc.SelectSingleNode("/SMARTToolChange/tool_meta_data");
            if (node != null)
            {
                XmlAttributeCollection htmlAttributes = (XmlAttributeCollection)node.Attributes;
                XmlAttribute attr = (XmlAttribute)htmlAttributes.GetNamedItem("pointer_id");
                if (attr != null)
                {
                    string strColor = attr.Value;
                    bool retVal = int.TryParse(strColor, out pointerID);
                    if (!retVal)
                    {
                        pointerID = -1;
                    }
                }
            }


            return pointerID;
        }

        /// <summary>
        /// Input type defaults to mouse and tool to pen for any value not matched; Highlighter maps
        /// to the board pen and is signalled only by isHighlighter. Does nothing before Init
        /// creates the client.
        /// </summary>
        public void SetSBSDKTool(InputType inputType, ToolType tool, Color color, int width = 0, bool isHighlighter = false)
        {
            if (proxyClient != null)
            {
                // convert input type between local and SBSDKProxyCommon equivalent
                TouchInputType type = TouchInputType.InputType_Mouse;
                if (inputType == InputType.Finger)
                {
                    type = TouchInputType.InputType_Finger;
                }
                else if (inputType == InputType.Pen)
                {
                    type = TouchInputType.InputType_Pen;
                }

                // convert tool type between local and SBSDKProxyCommon equivalent
                SBSDKToolType boardTool = SBSDKToolType.SBSDK_Pen;
                if (tool == ToolType.Eraser)
                {
                    boardTool = SBSDKToolType.SBSDK_Eraser;
                }
                else if (tool == ToolType.Selection)
                {
                    boardTool = SBSDKToolType.SBSDK_Selection;
                }

                proxyClient.SetSBSDKTool(type, boardTool, color, width, isHighlighter);
            }
        }

        /// <summary>
        /// Initialize component which sets up the base window object
        /// </summary>
        private void InitializeComponent()
        {
            this.Height = 100;
            this.Left = -10000;
            this.Name = "SBSDKHelper";
            this.Opacity = 0;
            this.Title = "SBSDKHelper";
            this.Top = -10000;
            this.Width = 100;
        }
    }
}
