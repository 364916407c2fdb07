/*
 * Passes the board's current pen tool on to a matching conversation window's annotation tool. Each
 * instance is bound to one window handle and listens to the helper's tool-change event until
 * Close. On each change it reaches the open conversations through the UC automation COM API. It
 * then picks the window whose handle matches and that covers at least half of the touched board,
 * and sets that window's preferred annotation tool and color. Most of the other overlay members do
 * nothing.
 */
using System;
using System.Windows; 
using System.Runtime.InteropServices;

using DraveZo;
using System.Windows.Interop;

using DraveZo.SBSDK;

using TorneNex;
using IOverlay = VelleVioOverlayBase.IOverlay;

using VelleVioOverlayBase;
using DraleRix;
using ObtaDor ;
using RenteMex;


namespace LorlaLia
{
    public class LyncWBOverlay : IOverlay
    {  
        /// <summary>
        /// Identifier and version are returned together by GetOverlayInfo.
        /// </summary>
        private string identifier = "SMARTLyncWBOverlay";

        protected IOverlayHelper m_helper = null;

        protected IntPtr m_hWndAttached = IntPtr.Zero;
        private double version = 1.0;
        public LyncWBOverlay()
        {
        }

        /// <summary>
        /// Binds this overlay to the window from processInfo and subscribes to tool changes; the
        /// subscription lasts until Close removes it.
        /// </summary>
        public LyncWBOverlay(IOverlayHelper helper, IProcessInfo processInfo)
        {
            m_helper = helper;
            m_hWndAttached = processInfo.HWND;
            m_helper.OnToolChange += new ToolChangeEventHandler(helper_OnToolChange);
        }
        /// <summary>
        /// Finger mode, a null tool and null input types are ignored, so only pen-style tools reach
        /// the conversation window.
        /// </summary>
        private void helper_OnToolChange(int boardId, int pointerId, InkTool tool, params InputType[] inputTypes)
        {
            if (inputTypes == null || tool == null || tool.Mode == "finger")
                return;

            // calculate the intersected board window
            Rect boardRectangle = RectHelpers.RectFromRectangle(BoardInfo.GetInstance().GetBoardRect(boardId));
            try
            {
                // The COM object is created again on every tool change, and both interfaces are
                // requested by the same version string. Any exception raised here or later in the
                // loop, such as an unregistered class, ends in the empty catch, and the tool
                // change is silently dropped.
                Object conversationObj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("A0651028-BA7A-4D71-877F-12E0175A5806")));
                Microsoft.Office.Uc.UCOfficeIntegration IntegrationObj = (Microsoft.Office.Uc.UCOfficeIntegration)conversationObj;
                Microsoft.Office.Uc.IClient ucclient = (Microsoft.Office.Uc.IClient)IntegrationObj.GetInterface("15.0.0.0", Microsoft.Office.Uc.OIInterface.OIInterfaceClient);
                Microsoft.Office.Uc.IAutomation ucautomation = (Microsoft.Office.Uc.IAutomation)IntegrationObj.GetInterface("15.0.0.0", Microsoft.Office.Uc.OIInterface.OIInterfaceAutomation);

                // Every conversation is scanned, but only the one whose window handle equals the
                // attached handle can be updated.
                foreach (Microsoft.Office.Uc.Conversation a in ucclient.ConversationManager.Conversations)
                {
                    Microsoft.Office.Uc.ConversationWindow window = ucautomation.GetConversationWindow(a);

                    Rect winRect = new Rect((double)window.Left, (double)window.Top, (double)window.Width, (double)window.Height);

                    // Both tests are needed: the handle ties the update to this overlay's window,
                    // and the coverage test makes sure the board being used is actually over that
                    // window.
                    if (  window.Handle == m_hWndAttached.ToInt32() && IsIntersect50percentOrMore(winRect , boardRectangle))
                    {
                        Microsoft.Office.Uc.IConversationWindow2 tempWin = (Microsoft.Office.Uc.IConversationWindow2)window;
                        // Stays 0 for the eraser, which switches the window to its select tool
                        // with no color.
                        UInt32 color = 0;
                        // Update preferred annotation color
                        switch (tool.ToolType)
                        {
                            case ToolType.ACLI_TOOL_ERASER:
                                tempWin.SetPreferredAnnotationTool(Microsoft.Office.Uc.AnnotationTool.AnnotationToolSelect, color);
                                break;
                            case ToolType.ACLI_TOOL_INK:
                                // Ink takes the pen color and the highlighter takes its own
                                // highlighter color, both packed by ConvertColor2UINT.
                                color = ConvertColor2UINT(tool.PenColor);

                                tempWin.SetPreferredAnnotationTool(Microsoft.Office.Uc.AnnotationTool.AnnotationToolAnnotationPen, color);

                                break;
                            case ToolType.ACLI_TOOL_HIGHLIGHTER:
                                color = ConvertColor2UINT(tool.HighLighterColor);

                                tempWin.SetPreferredAnnotationTool(Microsoft.Office.Uc.AnnotationTool.AnnotationToolHighlightPen, color);

                                break;
                            // Any other tool type leaves the window's annotation tool unchanged.
                            default:
                                break;
                        }                       
                    }
                }

            }
            catch (System.Exception)
            {
            }            
        }
        // Assure the touching position is in the lync wb
        private bool IsIntersect50percentOrMore(Rect winRec, Rect boardRec)
        {
            // Rect.Intersect yields Rect.Empty when the two rectangles do not overlap, and that
            // case returns false.
            Rect rIntersectRect = Rect.Intersect(winRec, boardRec);
            if (!rIntersectRect.IsEmpty)
            {
                // The ratio is overlap area over the window's area, not the board's. Example: a
                // 100×100 window overlapping the board in a 60×100 strip gives 6000 / 10000 = 0.6,
                // which returns true.
                double result = (double)rIntersectRect.Width * (double)rIntersectRect.Height / (double)winRec.Width / (double)winRec.Height;
                if (result >= 0.5)
                {
                    return true;
                }
            }
            return false;
        }
        // Get the right color binary for UC object
        private uint ConvertColor2UINT(System.Windows.Media.Color color)
        {
            // Packs the color as red in the low byte, green in the next and blue above it, the
            // COLORREF layout, with alpha dropped. Example: R=255, G=128, B=0 gives 255 | (128 <<
            // 8) = 33023.
            uint r = 0;
            uint g = 0;
            uint b = 0;
            uint res = 0;
            r = (uint)color.R;
            g = (uint)color.G;
            b = (uint)color.B;
            res = r;
            res |= g << 8;
            res |= b << 16;
            return res;
        }
        #region IOverlay Members
        public OverlayInfo GetOverlayInfo()
        {
            return new OverlayInfo(identifier, version);
        }
        /// <summary>
        /// The match on class name is exact and case-sensitive; any other window gets null. The
        /// method reads no instance state, so even a parameterless instance can create configured
        /// overlays.
        /// </summary>
        public IOverlay CreateOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker)
        {
            if (processInfo.ClassName == "LyncConversationWindowClass")
            {
                return new LyncWBOverlay(helper, processInfo);
            }
            else
            {
                return null;
            }
        }
        public void Close()
        {
            // Removing a newly built delegate works because delegates compare equal when they
            // share a target and a method.
            m_helper.OnToolChange -= new ToolChangeEventHandler(helper_OnToolChange);
        }
        public void Show()
        {
        }
        public void Hide()
        {
        }
        public void SetToolbarState(ToolbarState state)
        {
        }
        public void SetOverlayMode(OverlayMode mode)
        {
        }
        public void ClearInk()
        {
        }
        /// <summary>
        /// This overlay draws no ink of its own, so it always reports none.
        /// </summary>
        public bool HasVisibleInk()
        {
            return false;
        }
        public void OnNBTransparentModeChanged()
        {
        }
        public void SettingUpdated(string settingSubtype, object newValue)
        {
        }
        public void Configure(OverlayOptions opts)
        {
        }
        public void SetViewport(Rect viewport)
        {

        }
        public void ShowVelleVioIsChangingLink()
        {
           
        }
        /// <summary>
        /// The callback, if any, is invoked at once with false; a null callback is skipped.
        /// </summary>
        public void ShowVelleVioIsChangingBubble(VisibilityCallback callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
        #endregion
    }
}
