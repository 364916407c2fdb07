using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceModel;
using System.Threading;

using SBSDKProxyCommon;
using SBSDKComWrapperLib;
using SBSDKBoardState = SBSDKComWrapperLib._SBCSDK_BOARD_STATUS;


namespace TaldaTor
{
    // Note: Reentrant because notebook will call this multithreaded, and we know thread safety
    // issues (that could arise with reentrancy) will be dealt with in this class.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class SBSDKProxy : ISBSDKProxy
    {
        private System.Windows.Forms.Timer timer;

        public static Form1 FormInstance
        {
            get;
            set;
        }

        /// <summary>
        /// A dictionary containing the sbsdk instances indexed by their unique ids
        /// </summary>
        private Dictionary<long, SBSDKInstance> m_instances = new Dictionary<long, SBSDKInstance>();

        private SBSDKComWrapperLib.SBSDKBaseClassEx sbSDKEx = new SBSDKComWrapperLib.SBSDKBaseClassEx();

        /// <summary>
        /// Windows Forms timer: ticks are raised on the thread that created it, and only while that
        /// thread pumps messages. Each tick forces a full garbage collection every 10000 ms.
        /// </summary>
        public SBSDKProxy()
        {
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 10000;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// Create an SBSDK object bound to the window associated with the instance
        /// </summary>
        /// <param name="processId">the processId of the window</param>
        /// <param name="opts">the setup options for the instance</param>
        /// <returns>the instance id on success</returns>
        public long CreateSBSDKInstance(int processId, SBSDKSetupOptions opts)
        {
            // get the Callback created by the client proxy to receive notification of data
            ISBSDKProxyCallback proxyCallback = OperationContext.Current.GetCallbackChannel<ISBSDKProxyCallback>();

            // create the instance on the calling thread
            SBSDKInstance instance;

            object[] objArgs = new object[3];
            objArgs[0] = processId;
            objArgs[1] = opts;
            objArgs[2] = proxyCallback;

            // Invoke runs the constructor on the hidden form's UI thread and blocks until it
            // finishes. Each SBSDKInstance window therefore belongs to the thread whose loop
            // Application.Run keeps alive.
            instance = (SBSDKInstance)FormInstance.Invoke(
                new CreateSBSDKInstanceDelegate(CreateInstance),
                objArgs);

            // Used to remove instances that are no longer valid.
            instance.InstanceAborted += new InstanceAbortedDelegate(instance_InstanceAborted);

            // Any existing entry with the same id is overwritten.
            m_instances[instance.InstanceID] = instance;

            return instance.InstanceID;
        }

        public delegate SBSDKInstance CreateSBSDKInstanceDelegate(int processId, SBSDKSetupOptions opts, ISBSDKProxyCallback proxyCallback);
        public delegate void RegisterWindowDelegate(SBSDKInstance instance, IntPtr hWnd, SBSDKWindowOptions opts);

        void timer_Tick(object sender, EventArgs e)
        {
            // periodically we do a garbage collect to reclaim resource
            // not sure if this is the best place but lets put it here for now
            GC.Collect();
        }

        /// <summary>
        /// Removes the instance and then shuts it down, in that order. Unknown or already removed
        /// ids are ignored, so a second abort, or a Disconnect after an abort, does nothing.
        /// </summary>
        void instance_InstanceAborted(long instanceID)
        {
            if(m_instances.ContainsKey(instanceID))
            {
                SBSDKInstance instance = m_instances[instanceID];
                instance.InstanceAborted -= new InstanceAbortedDelegate(instance_InstanceAborted);
                m_instances.Remove(instanceID);
                instance.Shutdown();
                instance = null;
            }
        }

        private SBSDKInstance CreateInstance(int processId, SBSDKSetupOptions opts, ISBSDKProxyCallback client)
        {
            return new SBSDKInstance(processId, opts, client);
        }

        /// <summary>
        /// Forwards the processId and hWnd onto the SMARTBoard SDK. This cannot be performed on the COM event thread because
        /// the SBSDK is NOT reentrant and will deadlock if the communication thread is blocked when our callback is being called.
        /// </summary>
        /// <param name="instanceId">the id of the sbsdk instance created for this window</param>
        /// <param name="hWnd">the window to view on</param>
        /// <param name="opts">the window options, e.g. whether to send XML annotations</param>
        public bool RegisterHWND(long instanceId, IntPtr hWnd, SBSDKWindowOptions opts)
        {
            SBSDKInstance instance;
            // Unknown ids return false. A true result only means the window was passed to the
            // instance; the result of its RegisterWindow is discarded.
            if(!m_instances.TryGetValue(instanceId, out instance))
            {
                return false;
            }

            if(instance == null)
            {
                return false;
            }

            object[] objArgs = new object[3];
            objArgs[0] = instance;
            objArgs[1] = hWnd;
            objArgs[2] = opts;

            FormInstance.Invoke(new RegisterWindowDelegate(RegisterWindow), objArgs);
            return true;
        }

        private void RegisterWindow(SBSDKInstance instance, IntPtr hWnd, SBSDKWindowOptions opts)
        {
             instance.RegisterWindow(hWnd, opts);
        }

        /// <summary>
        /// Checks if the instance referred to by instanceId is valid.  
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        public bool CheckConnection(long instanceId)
        {
            // instance is valid if it is in the dictionary.
            return m_instances.ContainsKey(instanceId);
        }

        public bool HasAttachedBoard()
        {
            // attached board is a property of instances.
            if(m_instances.Count > 0)
            {
                // Dictionary order is unspecified, so this reports the board of whichever instance
                // enumerates first. With no instances it returns false.
                foreach(long instanceId in m_instances.Keys)
                {
                    bool hasBoard = m_instances[instanceId].HasAttachedBoard();
                    // returns the result of the first instance
                    return hasBoard;
                }
            }
            return false;
        }

        public void Disconnect(long instanceId)
        {
            instance_InstanceAborted(instanceId);
        }

        /// <summary>
        /// Gets the state of the board.
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        public SBSDKBoardStatus GetBoardStatus(int boardId)
        {
            if(sbSDKEx != null)
            {
                SBSDKBoardState state = sbSDKEx.SBSDKGetBoardStatus(boardId);
                // Any nonzero SDK state maps to BoardConflict.
                if(state != 0)
                {
                    return SBSDKBoardStatus.BoardConflict;
                }
                else
                {
                    return SBSDKBoardStatus.BoardActive;
                }
            }
            else
            {
                return SBSDKBoardStatus.BoardConflict;
            }
        }

        public int GetBoardCount()
        {
            if(sbSDKEx != null)
            {
                return sbSDKEx.SBSDKGetBoardCount();
            }
            else
                return 0;
        }

        public RECT GetBoardRect(int boardId)
        {
            RECT rect = new RECT();

            int top, bottom, left, right;
            if(sbSDKEx != null)
            {
                // The SDK returns edges in top, left, bottom, right order, and they become an
                // origin and size. Example: left 100, top 50, right 1124, bottom 818 gives x 100,
                // y 50, width 1024, height 768. On failure all fields stay zero.
                if(sbSDKEx.SBSDKGetBoardDisplayRectangle(boardId, out top, out left, out bottom, out right))
                {
                    rect.x = left; rect.y = top; rect.width = right - left; rect.height = bottom - top;
                }
            }

            return rect;
        }

        public void SetSBSDKTool(long instanceId, TouchInputType inputType, SBSDKToolType tool, Color color, int width, bool isHighlighter)
        {
            // Unknown ids are ignored. This call runs on the WCF calling thread, not through
            // FormInstance.Invoke.
            if (m_instances.ContainsKey(instanceId))
            {
                SBSDKInstance instance = m_instances[instanceId];
                instance.SetSBSDKTool( inputType, tool, color, width, isHighlighter );
            }
        }


    }

}
