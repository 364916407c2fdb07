/*
 * Connects to the TaldaTor service over a WCF duplex channel, first starting that process when
 * none runs in the current session. Callback events for tool changes, annotations and contacts
 * pass through SBSDKProxyCallback and are re-raised as this class's own events. AttachHWND creates
 * a service instance for this process and registers a window with it; SetSBSDKTool acts on the
 * most recently created instance, and Disconnect ends every created one and closes the factory.
 * The expected order is construct, AttachHWND, then tool and board calls, then Disconnect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Windows;
using Microsoft.Win32;
using SBSDKComWrapperLib;

namespace SBSDKUtilities
{
    using SBSDKProxyCommon;
    using DraveZo;
    using RECT = SBSDKProxyCommon.RECT;

    public class SBSDKProxyClient
    {
        /// <summary>
        /// Owns the channel; Disconnect closes it, or aborts it after a failure.
        /// </summary>
        private DuplexChannelFactory<ISBSDKProxy> m_pipeFactory = null;
        private SBSDKProxyCallback m_callback;
        private ISBSDKProxy m_proxy;
        /// <summary>
        /// Overwritten on each AttachHWND; SetSBSDKTool uses it, and it stays 0 until a
        /// CreateSBSDKInstance call succeeds.
        /// </summary>
        long instanceId;
        // Every instance AttachHWND created, so Disconnect ends them all.
        readonly List<long> instanceIds = new List<long>();
        private int WCFContentSize;

        public event _ISBSDKBaseClass2_2Events_OnXMLToolChangeEventHandler OnXMLToolChanged;
        public event _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler OnXMLAnnotation;
        public event ProcessContactHandler OnMultiPointContact;
        /// <summary>
        /// Only handle, state, timestamp, id and position are forwarded; the eight remaining
        /// measurements are passed as zero here and again in SendMultiPointContact, so subscribers
        /// never see velocity, size, angle or intensity.
        /// </summary>
        void m_client_OnMultiPointContact(int hWnd, ContactType iState, int lTimeStamp, int iId, float fX, float fY, float fVelocityX, float fVelocityY, float fWidth, float fHeight, float fPCAAngle, float fIntensity, float fPCAWidth, float fPCAHeight)
        {
            SendMultiPointContact(hWnd, iState, lTimeStamp, iId, fX, fY, 0, 0, 0, 0, 0, 0, 0, 0);
        }

        private void SendMultiPointContact(int hWnd, ContactType iState, int lTimeStamp, int iId, float fX, float fY, float fVelocityX, float fVelocityY, float fWidth, float fHeight, float fPCAAngle, float fIntensity, float fPCAWidth, float fPCAHeight)
        {
            if (OnMultiPointContact != null)
            {
                OnMultiPointContact(hWnd, iState, lTimeStamp, iId, fX, fY, 0, 0, 0, 0, 0, 0, 0, 0);
            }
        }

        private void SendOnXmlAnnotation(string bstrXMLAnnotation)
        {
            if (OnXMLAnnotation != null)
            {
                OnXMLAnnotation(bstrXMLAnnotation);
            }
        }

        /// <summary>
        /// Relays the raw tool XML unparsed; SBSDKHelper reads pointer id, tool kind and colour
        /// from it.
        /// </summary>
        private void m_callback_PointerTypeChanged(int iBoardNumber, string bstrXMLTool)
        {
            if (OnXMLToolChanged != null)
            {
                OnXMLToolChanged(iBoardNumber, bstrXMLTool);
            }
        }

        private SBSDKProxyCommon.SBSDKSetupOptions _opts;

        /// <summary>
        /// Opens the duplex channel to TaldaTor at its address (SBSDKProxyAddress), starting
        /// TaldaTor first when none runs in this session. Strings up to 8 MB, as the server takes.
        /// </summary>
        public SBSDKProxyClient()
        {
            // Runs before the channel is built, and blocks while a newly started proxy becomes
            // idle plus 300 ms.
            StartInstance();
            WCFContentSize = 8388608;
            m_callback = new SBSDKProxyCallback();
            m_callback.PointerTypeChanged += m_callback_PointerTypeChanged;
            m_callback.OnXMLAnnotation += SendOnXmlAnnotation;
            m_callback.OnMultiPointContact += m_client_OnMultiPointContact;
            Uri address = SBSDKProxyAddress.BaseAddress;
            m_pipeFactory = new DuplexChannelFactory<ISBSDKProxy>(new InstanceContext(m_callback),
                SBSDKProxyAddress.CreateBinding(address, WCFContentSize), SBSDKProxyAddress.Endpoint(address));
            // Creating the channel sends nothing; the first service call opens the connection, so
            // a missing server shows up only there.
            m_proxy = m_pipeFactory.CreateChannel();
        }

        /// <summary>
        /// Ends every instance attached and closes the channel; a dead channel is aborted.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // If one Disconnect call throws, the remaining ids are skipped and the catch
                // aborts the factory.
                foreach (long id in instanceIds)
                    m_proxy.Disconnect(id);
                m_pipeFactory.Close();
            }
            catch (Exception ex)
            {
                // Abort is used because Close on a faulted channel would throw again.
                m_pipeFactory.Abort();
                Logger.LogException("SBSDKProxy:Disconnect", ex);
            }
        }

        public void AttachHWND(IntPtr Handle, SBSDKProxyCommon.SBSDKWindowOptions windowOpts = default(SBSDKProxyCommon.SBSDKWindowOptions))
        {
            try
            {
                // The id is stored before registration, so Disconnect ends the instance even when
                // RegisterHWND fails; exceptions are only logged, so the caller cannot tell the
                // attach failed.
                instanceId = m_proxy.CreateSBSDKInstance(Process.GetCurrentProcess().Id, _opts);
                instanceIds.Add(instanceId);
                if (!m_proxy.RegisterHWND(instanceId, Handle, windowOpts))
                {
                    Logger.Log(LogLevel.Error, "SBSDKProxy:AttachHWND", "Failed to register window", new object[0]);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("SBSDKProxy:AttachHWND", ex);
            }
        }

        public static void StartInstance()
        {
            string sbsdkProxyProcessName = "TaldaTor";
            if (!IsSBSDKProxyProcessRunning())
            {

                // The 32-bit registry view means a 64-bit process still reads the key a 32-bit
                // installer wrote.
                RegistryKey regKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                regKey = regKey.OpenSubKey(@"SOFTWARE\SMART Technologies\VelleVio\Install Information");
                if (regKey != null)
                {
                    string strInstallPath = (string)regKey.GetValue("Install Path");
                    if (strInstallPath != null)
                    {
                        // For an Install Path value P, the program started is
                        // P\Office\TaldaTor.exe; with the key or value missing, nothing starts and
                        // the constructor goes on regardless.
                        string sbsdkProxyPath = Path.Combine(strInstallPath, "Office");
                        sbsdkProxyPath = Path.Combine(sbsdkProxyPath, sbsdkProxyProcessName + ".exe");
                        Process p = Process.Start(sbsdkProxyPath);
                        // WaitForInputIdle returns once the new process's message loop is idle;
                        // the extra 300 ms sleep comes after that.
                        p.WaitForInputIdle();
                        System.Threading.Thread.Sleep(300);
                    }
                }
            }
        }

        static private bool IsSBSDKProxyProcessRunning()
        {
            string sbsdkProxyProcessName = "TaldaTor";
            Process[] runningProcesses = Process.GetProcessesByName(sbsdkProxyProcessName);
            if (runningProcesses == null || runningProcesses.Length == 0)
            {
                return false;
            }

            System.Diagnostics.Process currentProcess = Process.GetCurrentProcess();

            foreach (Process p in runningProcesses)
            {
                if (p != null && currentProcess != null)
                {
                    // Only a copy in this session counts, so a TaldaTor run by another logged-on
                    // user still leads to starting one here.
                    if (p.SessionId == currentProcess.SessionId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ConnectionShouldExpire()
        {
            if (m_callback != null)
            {
                return m_callback.ConnectionShouldExpire();
            }
            else
            {
                // Without a callback object no traffic can be seen, so the connection is reported
                // as expired.
                return true;
            }
        }

        /// <summary>
        /// Checks for an attached board
        /// </summary>
        /// <returns>True if there is a board attached, false if not</returns>
        public bool HasAttachedBoard()
        {
            try
            {
                return m_proxy.HasAttachedBoard();
            }
            catch
            {
                return false;
            }
        }

        internal RECT GetBoardRect(int boardNumber)
        {
            // With no proxy these board queries return an empty RECT, 0 or BoardNotAvailable, but
            // exceptions from a live proxy propagate, unlike HasAttachedBoard.
            if (m_proxy == null)
            {
                return new RECT();
            }
            return m_proxy.GetBoardRect(boardNumber);
        }

        internal int GetBoardCount()
        {
            if (m_proxy == null)
            {
                return 0;
            }
            return m_proxy.GetBoardCount();
        }

        internal SBSDKProxyCommon.SBSDKBoardStatus GetBoardStatus(int boardNumber)
        {
            if (m_proxy == null)
            {
                return SBSDKBoardStatus.SBSDK_BoardNotAvailable;
            }
            return m_proxy.GetBoardStatus(boardNumber);
        }

        internal void SetSBSDKTool(SBSDKProxyCommon.TouchInputType inputType, SBSDKProxyCommon.SBSDKToolType tool, Color color, int width, bool isHighlighter)
        {
            if (m_proxy != null)
            {
                
                // Acts on the last instance AttachHWND created; earlier instances keep whatever
                // tool they had.
                m_proxy.SetSBSDKTool(instanceId, inputType, tool, color, width, isHighlighter);
            }
        }
    }
}
