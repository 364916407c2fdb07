using System;
using System.Threading;
using System.Windows.Forms;

using SBSDKComWrapperLib;
using SBSDKProxyCommon;

namespace TaldaTor
{
    public partial class SBSDKInstance
    {
        /// <summary>
        /// Runs on the hidden form's thread: creates the client's SDK object, hooks its events and
        /// starts the keep-alive timer. The options carry nothing the instance uses yet.
        /// </summary>
        public SBSDKInstance(int processId, SBSDKSetupOptions options, ISBSDKProxyCallback callback)
        {
            InitializeComponent();
            SetStyle(ControlStyles.EnableNotifyMessage, true);
            CreateHandle();

            InstanceID = Interlocked.Increment(ref nextInstanceId);
            m_processId = processId;
            m_callback = callback;
            // Default tool text, indexed by SBSDKToolType.
            toolXml = new string[] { "<no_tool />", "<polyline stroke-width=\"3\"/>", "<eraser_tool stroke-width=\"30\"/>", "<erase/>" };

            try
            {
                SBSDKMessageID = RegisterWindowMessageA("SBSDK_NEW_MESSAGE");
            }
            catch (DllNotFoundException)
            {
                /* No user32 (not Windows): the SDK raises its events without the message. */
            }
            catch (EntryPointNotFoundException)
            {
            }

            Sbsdk = new SBSDKBaseClass2();
            SbsdkEvents = (_ISBSDKBaseClass2_3Events_Event)Sbsdk;
            SbsdkEvents.OnMultiPointContact += SbsdkEvents_OnMultiPointContact;
            SbsdkEvents.OnXMLAnnotation += SbsdkEvents_OnXMLAnnotation;
            SbsdkEvents.OnXMLToolChange += SbsdkEvents_OnXMLToolChange;
            Sbsdk.SBSDKSendMultiPointContacts(true);
            Sbsdk.SBSDKSetSendXMLToolChanges(true);

            timer = new System.Windows.Forms.Timer();
            timer.Interval = (int)(KeepAliveTimerIntervalSeconds * 1000);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// Stops the keep-alive, unhooks the SDK events, detaches the window and disposes the form,
        /// on the form's own thread.
        /// </summary>
        public void Shutdown()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(Shutdown));
                return;
            }
            timer.Stop();
            if (Sbsdk != null)
            {
                SbsdkEvents.OnMultiPointContact -= SbsdkEvents_OnMultiPointContact;
                SbsdkEvents.OnXMLAnnotation -= SbsdkEvents_OnXMLAnnotation;
                SbsdkEvents.OnXMLToolChange -= SbsdkEvents_OnXMLToolChange;
                if (_hWnd != IntPtr.Zero)
                {
                    Sbsdk.SBSDKDetach(_hWnd.ToInt32());
                }
                Sbsdk = null;
            }
            m_callback = null;
            Dispose();
        }
    }
}
