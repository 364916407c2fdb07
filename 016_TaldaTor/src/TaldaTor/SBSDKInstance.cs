/*
 * A hidden form that owns one board SDK object per client and relays the SDK's events to that
 * client's WCF callback channel. Multi-touch contacts are filtered per client process: a DOWN
 * claims a single active contact stream, kept in a static dictionary shared by every instance
 * serving that process, and only that stream's contacts are forwarded. Tool changes tagged "tool
 * contact" pass only when their pointer_id matches that stream. A keep-alive tick pings the client
 * when nothing was sent since the previous tick and raises InstanceAborted if any callback fails.
 * ToolManagerHelper reads attributes from tool XML built by SetSBSDKTool and received from the
 * SDK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ServiceModel;

using SBSDKComWrapperLib;
using SBSDKProxyCommon;
using TaldaTor.Properties;
using System.Xml;

namespace TaldaTor
{
    /// <summary>
    /// Carries the instance's own ID so the subscriber can find and drop it.
    /// </summary>
    public delegate void InstanceAbortedDelegate(long instanceID);

    public partial class SBSDKInstance : Form
    {
        /// <summary>
        /// Raised after a failed client callback in the tick and the event handlers; each raise
        /// checks for null first because there may be no subscriber.
        /// </summary>
        public event InstanceAbortedDelegate InstanceAborted;
        public long InstanceID
        {
            get;
            set;
        }

        private const string calligraphicXML = "class=\"calligraphicink\"";

        /// <summary>
        /// Every use checks for null, so without an SDK object no window is attached, no board is
        /// reported and tool settings are ignored.
        /// </summary>
        private ISBSDKBaseClass2_3 Sbsdk;
        private _ISBSDKBaseClass2_3Events_Event SbsdkEvents;
        private IntPtr _hWnd;
        /// <summary>
        /// Compared against incoming window messages in OnNotifyMessage; a match means the SDK has
        /// data ready to process.
        /// </summary>
        private int SBSDKMessageID;
        /// <summary>
        /// When null, SDK events are dropped and no keep-alive ping is sent.
        /// </summary>
        private ISBSDKProxyCallback m_callback;
        /// <summary>
        /// Client process ID; -1 turns stream filtering off so every contact and tool change is
        /// forwarded.
        /// </summary>
        private int m_processId;
        /// <summary>
        /// Set whenever an event is passed to the client. A successful callback already proves the
        /// client is alive, so the next tick skips its ping.
        /// </summary>
        private bool sentMessageRecently;
        private System.Windows.Forms.Timer timer;
        /// <summary>
        /// Default tool XML indexed by the SBSDKToolType value; it must have an entry for every
        /// value SetSBSDKTool can receive.
        /// </summary>
        private string[] toolXml;

        private const double KeepAliveTimerIntervalSeconds = 10;

        private static long nextInstanceId = 0;

        /// <summary>
        /// Keyed by client process ID and static, so two windows registered by one process share
        /// one active stream and cannot both draw at once.
        /// </summary>
        private static Dictionary<int, StreamState> m_activeStreamStates = new Dictionary<int, StreamState>();


        /// <summary>
        /// Returns the same message ID for the same string in every process, so sender and receiver
        /// agree without exchanging the number.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int RegisterWindowMessageA([MarshalAs(UnmanagedType.LPStr)] string lpString);


        /// <summary>
        /// The timer is used to identify dead clients. Each tick we attempt to send a message to the client and
        /// if this fails then we kill the SBSDK instance.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick(object sender, EventArgs e)
        {
            // With m_callback null there is nobody to ping, and the flag is still cleared below.
            if(m_callback != null && !sentMessageRecently)
            {
                // All three catch clauses do the same thing, so any failure of the ping, not just
                // an aborted or disposed channel, counts as a dead client.
                try
                {
                    // Send a message to see if the client is still alive.
                    // Note: don't want to send this too often as it could slow down the UI.
                    m_callback.KeepAlive();
                }
                catch(CommunicationObjectAbortedException)
                {
                    /* Kill this instance. */
                    if(InstanceAborted != null)
                    {
                        InstanceAborted(InstanceID);
                    }
                }
                catch(ObjectDisposedException)
                {
                    /* Kill this instance. */
                    if(InstanceAborted != null)
                    {
                        InstanceAborted(InstanceID);
                    }
                }

                catch(Exception) 
                {
                    /* Kill this instance. */
                    if(InstanceAborted != null)
                    {
                        InstanceAborted(InstanceID);
                    }
                }
                
            }
            // Cleared on every tick, so the next tick pings unless some event is forwarded in
            // between.
            sentMessageRecently = false;
        }

        /// <summary>
        /// Always returns true, even when there is no SDK object and nothing is attached.
        /// </summary>
        public bool RegisterWindow(IntPtr hWnd, SBSDKWindowOptions opts)
        {
            _hWnd = hWnd;

            // Decides whether the SDK sends XML annotations, which then arrive through
            // SbsdkEvents_OnXMLAnnotation.
            bool sendAnnotations = ((opts & SBSDKWindowOptions.Annotations) != 0); //Annotations consumed by Notebook

            if(this.Sbsdk != null)
            {                
                // Handles are passed as 32-bit ints. This hidden form is named as the processing
                // window, which is why OnNotifyMessage calls SBSDKProcessData.
                this.Sbsdk.SBSDKAttachWithMsgWnd(hWnd.ToInt32(), sendAnnotations, this.Handle.ToInt32());

                /* Set the events for TouchEvents if their flag is set, otherwise, if any specified, pen events, otherwise default. */
                SBSDKComWrapperLib._SBCSDK_MOUSE_EVENT_FLAG touchEventFlag = SBSDKComWrapperLib._SBCSDK_MOUSE_EVENT_FLAG.SBCME_DEFAULT;
                // Touch wins when both Touch and NoTouch are set; with neither, SBCME_DEFAULT is
                // kept.
                if((opts & SBSDKWindowOptions.Touch) != 0)
                {
                    touchEventFlag = SBSDKComWrapperLib._SBCSDK_MOUSE_EVENT_FLAG.SBCME_ALWAYS_2;
                }
                else if((opts & SBSDKWindowOptions.NoTouch) != 0)
                {                    
                    touchEventFlag = SBSDKComWrapperLib._SBCSDK_MOUSE_EVENT_FLAG.SBCME_NEVER;
                }

                this.Sbsdk.SBSDKSetSendMouseEvents(hWnd.ToInt32(), touchEventFlag, -1);


                // Gesture sending is changed only for NoMultiTouch, and a failure is swallowed so
                // that registration still reports success.
                if((opts & SBSDKWindowOptions.NoMultiTouch) != 0)
                {
                    try
                    {
                        this.Sbsdk.SBSDKSendGestures(hWnd.ToInt32(), SBSDKComWrapperLib._SBCSDK_GESTURE_EVENT_FLAG.SBC_GEF_SEND_NONE, -1);
                    }
                    catch (System.Exception)
                    {
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Reads each of the iCount contacts by index, applies the per-process stream filter, and
        /// forwards state and position through ContactData. A count of zero or less reads nothing.
        /// </summary>
        private void SbsdkEvents_OnMultiPointContact(int iCount)
        {
            int hWnd = 0;
            SBSDKComWrapperLib._SBCSDK_CONTACT_STATE iState;
            int lTimeStamp = 0;
            int iId = 0; //Unique Identifier
            float fX = 0.0f, fY = 0.0f, fVelocityX = 0.0f, fVelocityY = 0.0f, fWidth = 0.0f, fHeight = 0.0f, fPCAAngle = 0.0f; //Contact Position Values
            float fIntensity = 0.0f, fPCAWidth = 0.0f, fPCAHeight = 0.0f;

            // An exception ends the loop, so later contacts of this event are not read. Aborted or
            // disposed channels abort the instance, and other exceptions are swallowed without
            // aborting it.
            try
            {
                for(int i = 0; i < iCount; i++)
                {
                    this.Sbsdk.SBSDKGetContactData(i, out hWnd, out iState, out lTimeStamp, out iId,
                        out fX, out fY, out fVelocityX, out fVelocityY, out fWidth, out fHeight, out fPCAAngle, out fIntensity, out fPCAWidth, out fPCAHeight);

                    // determine active stream id
                    StreamState activeStreamState = null;
                    // Only a DOWN can claim the stream; moves and UPs never create the state or
                    // take over.
                    if (m_processId != -1 && iState == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_DOWN)
                    {
                        // The state for a process is created on that process's first DOWN.
                        if (!m_activeStreamStates.ContainsKey(m_processId))
                        {
                            m_activeStreamStates[m_processId] = new StreamState();
                        }

                        // A DOWN claims the stream if none is active, if it has the same ID, or if
                        // the stream's last recorded activity is over 5000 ms old. Example: stream
                        // 7 last active 6 s ago, contact 9 goes down, and 9 takes over; at 3 s, 9
                        // is blocked.
                        if ((m_activeStreamStates[m_processId].activeStreamId == -1) 
                            || 
                            (m_activeStreamStates[m_processId].activeStreamId == iId)
                            ||
                            ((DateTime.Now - m_activeStreamStates[m_processId].activeStreamLastActivity).TotalMilliseconds > 5000))
                        {
                            m_activeStreamStates[m_processId].activeStreamId = iId;
                            m_activeStreamStates[m_processId].activeStreamLastActivity = DateTime.Now;
                            // set to true
                            activeStreamState = m_activeStreamStates[m_processId];
                        }
                    }

                    // send data, conditionally
                    if (m_processId == -1 || (iId == m_activeStreamStates[m_processId].activeStreamId))
                    {
                        // Reached only with filtering off or for the active contact; moves and UPs
                        // of other contacts are dropped here.
                        if(m_callback != null)
                        {
                            // Tells the keep-alive tick that the client was reached.
                            sentMessageRecently = true;
                            // Only window, state (narrowed to short), timestamp, ID, X and Y are
                            // sent; the velocity, size, PCA and intensity values read above are
                            // not.
                            m_callback.ContactData(hWnd, (short)iState, lTimeStamp, iId, fX, fY);

                            // Non-null only for the DOWN that just claimed the stream. Later moves
                            // do not refresh the time, so the 5000 ms limit counts from that DOWN:
                            // a stroke held for 6 s can be taken over.
                            if (activeStreamState != null)
                            {
                                activeStreamState.activeStreamLastActivity = DateTime.Now;
                            }
                        }
                    }

                    // reset active stream id on leave
                    if (iState == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_UP && m_processId != -1 && iId == m_activeStreamStates[m_processId].activeStreamId)
                    {
                        // The UP is forwarded above before the stream is freed, so the client
                        // still sees it. After that, the next DOWN from any contact can claim the
                        // stream.
                        activeStreamState = null;
                        m_activeStreamStates[m_processId].activeStreamId = -1;
                    }
                }
            }
            catch(CommunicationObjectAbortedException)
            {
                /* Kill this instance. */
                if(InstanceAborted != null)
                {
                    InstanceAborted(InstanceID);
                }
            }
            catch(ObjectDisposedException)
            {
                /* Kill this instance. */
                if(InstanceAborted != null)
                {
                    InstanceAborted(InstanceID);
                }
            }

            catch(Exception)
            {
                // BUG U344: On Windows 7, the above code can fail on shutdown, probably because multiple applications
                // are trying to access the ink stack. To prevent the exception from being thrown, added this nested
                // exception handler. Unfortunately we cannot see the event contents at this point so cannot do anything with it
            }

        }

        /// <summary>
        /// Passes the annotation unchanged. Only aborted or disposed channel exceptions are caught
        /// here; other exceptions are not handled.
        /// </summary>
        private void SbsdkEvents_OnXMLAnnotation(string bstrXMLAnnotation)
        {
            if(m_callback != null)
            {
                try
                {
                    sentMessageRecently = true;
                    m_callback.XMLAnnotation(bstrXMLAnnotation);
                }
                catch(CommunicationObjectAbortedException)
                {
                    /* Kill this instance. */
                    if(InstanceAborted != null)
                    {
                        InstanceAborted(InstanceID);
                    }
                }
                catch(ObjectDisposedException)
                {
                    /* Kill this instance. */
                    if(InstanceAborted != null)
                    {
                        InstanceAborted(InstanceID);
                    }
                }
            }
        }

        private void SbsdkEvents_OnXMLToolChange(int iBoardNumber, string bstrXMLTool)
        {
            if(m_callback != null)
            {
                try
                {
                    // Set even when the tool change is then swallowed by the filter, so that tick
                    // also skips its ping.
                    sentMessageRecently = true;

                    // check to see if we need to filter the toolChange based on the xml contents
                    string mode = ToolManagerHelper.GetToolMetaDataSource(bstrXMLTool);

                    if (mode != null && mode == "tool contact")
                    {
                        // Passes with filtering off, no state yet for this process, no active
                        // stream, or a pointer_id equal to the active stream. Example: active
                        // stream 4 and pointer_id 5 is dropped; a missing pointer_id reads as -1
                        // and is also dropped.
                        if (m_processId == -1 || !m_activeStreamStates.ContainsKey(m_processId)
                            || m_activeStreamStates[m_processId].activeStreamId == -1 || 
                            (m_activeStreamStates[m_processId].activeStreamId == ToolManagerHelper.GetPointerIDFromToolchange(bstrXMLTool)))
                        {
                            m_callback.XMLToolChange(iBoardNumber, bstrXMLTool);
                        }
                        // swallow tool changes from other sources
                    }
                    else
                    {
                        m_callback.XMLToolChange(iBoardNumber, bstrXMLTool);
                    }
                }
                catch(CommunicationObjectAbortedException)
                {
                    /* Kill this instance. */
                    if(InstanceAborted != null)
                    {
                        InstanceAborted(InstanceID);
                    }
                }
                catch(ObjectDisposedException)
                {
                    /* Kill this instance. */
                    if(InstanceAborted != null)
                    {
                        InstanceAborted(InstanceID);
                    }
                }
            }            
        }


        /// <summary>
        /// WinForms calls this only when the EnableNotifyMessage control style is on, and it cannot
        /// change the message.
        /// </summary>
        protected override void OnNotifyMessage(Message m)
        {
            if(m.Msg == this.SBSDKMessageID && Sbsdk != null)
            {
                if (Sbsdk != null)
                {
                    // Makes the SDK handle its pending data on this UI thread.
                    Sbsdk.SBSDKProcessData();
                }
            }
        }

        /// <summary>
        /// False when there is no SDK object; otherwise the SDK decides.
        /// </summary>
        public bool HasAttachedBoard()
        {
            return Sbsdk != null && Sbsdk.SBSDKIsABoardConnected();
        }

        #region Disposable Code

        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SBSDKInstance
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1, 1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Location = new System.Drawing.Point(-30000, -30000);
            this.Name = "SBSDKInstance";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "SBSDKInstance";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        /// <summary>
        /// Builds the tool XML and sends it to the SDK. A width of 0 or less keeps the default text
        /// from toolXml, which is indexed by the enum value. Object erasers keep their default text
        /// and get no VelleVio meta.
        /// </summary>
        internal void SetSBSDKTool(TouchInputType inputType, SBSDKToolType tool, Color color, int width, bool isHighlighter)
        {
            // Without an SDK object the call does nothing.
            if(Sbsdk != null)
            {
                // With a width of 0 or less, this default text is sent unchanged apart from the
                // metadata added below.
                string toolText = toolXml[(int)tool];
                // update the width of the default tools
                if (width > 0)
                {
                    if (tool == SBSDKToolType.Erase)
                    {
                        // Example: width 12 gives <eraser_tool stroke-width="12"/>.
                        toolText = string.Format("<eraser_tool stroke-width=\"{0}\"/>", width);
                    }
                    else if (tool != SBSDKToolType.ObjectEraser)
                    {
                        // send color and width
                        string highlighter = "";
                        if (isHighlighter)
                        {
                            // The highlighter always uses a fixed opacity of 0.50.
                            highlighter = " hilighter=\"1\" opacity=\"0.50\"";
                        }
                        // Two lower-case hex digits per channel, with alpha ignored; R=255, G=0,
                        // B=128 gives #ff0080.
                        string colorRGB = string.Format("#{0:x2}{1:x2}{2:x2}", color.R, color.G, color.B);

                        // Example: #ff0080, width 4, no highlighter gives <polyline
                        // stroke="#ff0080" stroke-width="4" />, with a space before the closing
                        // slash.
                        toolText = string.Format("<polyline stroke=\"{0}\" stroke-width=\"{1}\"{2} {3}/>", colorRGB, width, highlighter, "");
                    }
                }

                // add VelleVio metadata
                if (tool != SBSDKToolType.ObjectEraser)
                {
                    // This is appended as a sibling after the tool element. GetMetaSource reads it
                    // back, so IsToolChangeFromVelleVio recognises tools set here.
                    toolText = toolText + "  <meta source=\"VelleVio\" />";
                }

                // add source input metadata
                string mode = null;
                // Stylus maps to pen and Touch to finger; any other input type adds no
                // tool_meta_data.
                switch (inputType)
                {
                    case TouchInputType.Stylus:
                        mode = "pen";
                        break;
                    case TouchInputType.Touch:
                        mode = "finger";
                        break;
                    default:
                        break;
                }
                if (mode != null)
                {
                    // Another top-level sibling holding only mode, so the sent string can have
                    // three elements side by side, which is why the helpers wrap their input in a
                    // root element.
                    toolText = toolText + "<tool_meta_data mode=\"" + mode + "\" />";
                }

                // Example: the polyline, then the meta element, then <tool_meta_data mode="pen"
                // />.
                Sbsdk.SBSDKSetToolXMLStr(toolText);
            }
        }
        
    }

    /// <summary>
    /// Stream state for one client process; -1 means no active stream, and the activity time starts
    /// at creation.
    /// </summary>
    class StreamState
    {
        /// <summary>
        /// Holds the contact ID that currently owns the stream, or -1 when none does.
        /// </summary>
        internal int activeStreamId = -1;
        internal DateTime activeStreamLastActivity = DateTime.Now;

        public StreamState()
        { }
    }

    /// <summary>
    /// Each reader wraps the tool XML in a SMARTToolChange root, so strings with several top-level
    /// elements parse, then looks only at direct children of that root. Malformed XML throws from
    /// InnerXml, and nothing here catches it.
    /// </summary>
    public class ToolManagerHelper
    {
        public static string GetToolMetaDataSource(string toolChangeXML)
        {
            string toolMetaDataSource = string.Empty;

            // Returns an empty string, never null, for null or empty input, a missing element or a
            // missing attribute.
            if( string.IsNullOrEmpty(toolChangeXML) )
            {
                return string.Empty;
            }
            XmlDocument doc = new XmlDocument();
            // One root element is required by XmlDocument; the fragment then lets the tool XML be
            // inserted as its children.
            doc.LoadXml("<SMARTToolChange></SMARTToolChange>");
            XmlDocumentFragment root = doc.CreateDocumentFragment();
            root.InnerXml = toolChangeXML;
            doc.DocumentElement.AppendChild(root);

            // Only the first tool_meta_data directly under the root is used; nested ones are
            // ignored.
            XmlNode metaDataNode = doc.SelectSingleNode("/SMARTToolChange/tool_meta_data");

            if( metaDataNode != null )
            {
                XmlAttributeCollection metaDataAttributeCollection = metaDataNode.Attributes;

                // SetSBSDKTool writes only mode on this element, so a source value comes from XML
                // produced outside it.
                XmlAttribute metaDataSourceAttribute = (XmlAttribute)metaDataAttributeCollection.GetNamedItem("source");

                if( metaDataSourceAttribute != null )
                {
                    toolMetaDataSource = metaDataSourceAttribute.Value;
                }
            }
            return toolMetaDataSource;
        }

        /// <summary>
        /// Same parse as GetToolMetaDataSource, but it reads mode, the pen or finger value written
        /// by SetSBSDKTool.
        /// </summary>
        public static string GetToolMetaDataMode(string toolChangeXML)
        {
            string toolMetaDataMode = string.Empty;

            if( string.IsNullOrEmpty(toolChangeXML) )
            {
                return string.Empty;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<SMARTToolChange></SMARTToolChange>");
            XmlDocumentFragment root = doc.CreateDocumentFragment();
            root.InnerXml = toolChangeXML;
            doc.DocumentElement.AppendChild(root);

            XmlNode metaDataNode = doc.SelectSingleNode("/SMARTToolChange/tool_meta_data");

            if( metaDataNode != null )
            {
                XmlAttributeCollection metaDataAttributeCollection = metaDataNode.Attributes;

                XmlAttribute metaDataSourceAttribute = (XmlAttribute)metaDataAttributeCollection
                    .GetNamedItem("mode");

                if( metaDataSourceAttribute != null )
                {
                    toolMetaDataMode = metaDataSourceAttribute.Value;
                }
            }
            return toolMetaDataMode;
        }

        /// <summary>
        /// Reads the separate meta element, not tool_meta_data.
        /// </summary>
        public static string GetMetaSource(string toolChangeXML)
        {
            string metaSource = string.Empty;

            if( string.IsNullOrEmpty(toolChangeXML) )
            {
                return string.Empty;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<SMARTToolChange></SMARTToolChange>");
            XmlDocumentFragment root = doc.CreateDocumentFragment();
            root.InnerXml = toolChangeXML;
            doc.DocumentElement.AppendChild(root);

            XmlNode metaNode = doc.SelectSingleNode("/SMARTToolChange/meta");

            if( metaNode != null )
            {
                XmlAttributeCollection metaAttributeCollection = metaNode.Attributes;

                XmlAttribute metaSourceAttribute = (XmlAttribute)metaAttributeCollection.GetNamedItem("source");

                if( metaSourceAttribute != null )
                {
                    metaSource = metaSourceAttribute.Value;
                }
            }
            return metaSource;
        }


        /// <summary>
        /// Matches the source value exactly, with case sensitivity.
        /// </summary>
        public static bool IsToolChangeFromNotebook(string toolChangeXML)
        {
            bool isFromNotebook = false;

            string metaSource = GetMetaSource(toolChangeXML);

            if( !string.IsNullOrEmpty( metaSource ) && metaSource.Equals("Notebook"))
            {
                isFromNotebook = true;
            }
            return isFromNotebook;
        }

        /// <summary>
        /// True for tool XML echoed back after SetSBSDKTool set any tool except the object eraser,
        /// since those get this meta element.
        /// </summary>
        public static bool IsToolChangeFromVelleVio( string toolChangeXML )
        {
            bool isFromVelleVio = false;

            string metaSource = GetMetaSource( toolChangeXML );

            if( !string.IsNullOrEmpty( metaSource ) && metaSource.Equals( "VelleVio" ) )
            {
                isFromVelleVio = true;
            }
            return isFromVelleVio;
        }

        /// <summary>
        /// Returns -1 for null or empty input, a missing element or attribute, or text that is not
        /// an integer.
        /// </summary>
        public static int GetPointerIDFromToolchange(string toolChangeXML)
        {
            int toolMetaDataPointerID = -1;

            if (string.IsNullOrEmpty(toolChangeXML))
            {
                return toolMetaDataPointerID;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<SMARTToolChange></SMARTToolChange>");
            XmlDocumentFragment root = doc.CreateDocumentFragment();
            root.InnerXml = toolChangeXML;
            doc.DocumentElement.AppendChild(root);

            XmlNode metaDataNode = doc.SelectSingleNode("/SMARTToolChange/tool_meta_data");

            if (metaDataNode != null)
            {
                XmlAttributeCollection metaDataAttributeCollection = metaDataNode.Attributes;

                XmlAttribute metaDataPointerIDAttribute = (XmlAttribute)metaDataAttributeCollection
                    .GetNamedItem("pointer_id");

                if (metaDataPointerIDAttribute != null)
                {
                    string idAsString = metaDataPointerIDAttribute.Value;
                    // TryParse accepts surrounding whitespace, so " 5" gives 5.
                    bool parseSucceeded = Int32.TryParse(idAsString, out toolMetaDataPointerID);
                    if (!parseSucceeded)
                    {
                        // A failed TryParse leaves 0, which could be a real pointer ID; resetting
                        // it keeps -1 as the not-found value.
                        toolMetaDataPointerID = -1;
                    }
                }
            }
            return toolMetaDataPointerID;
        }

    }


}
