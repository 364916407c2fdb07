using System.Windows;
using SBSDKUtilities;

namespace TelbeNor
{
    internal partial class PresentationVisuals
    {
        private PresentationState _state;

        /// <summary>
        /// Board contacts on the show and on the acetate (screen points), handled on the PPT thread.
        /// Each goes on to the acetate in the window's client coordinates; the acetate draws with
        /// the pointer's tool and reports taps and swipes as gestures (which the add-in takes as
        /// touches and page changes). An eraser also erases the ink already put on the slide.
        /// Other states are dropped.
        /// </summary>
        private void helper_Contact(int hWnd, ContactType iState, int lTimeStamp, int iId, float fX, float fY, float fVelocityX, float fVelocityY, float fWidth, float fHeight, float fPCAAngle, float fIntensity, float fPCAWidth, float fPCAHeight)
        {
            ContactHandlerDelegate handler = null;
            if (iState == ContactType.SBCSDK_CONTACT_DOWN)
                handler = helper_ContactDown;
            else if (iState == ContactType.SBCSDK_CONTACT_MOVE)
                handler = helper_ContactMove;
            else if (iState == ContactType.SBCSDK_CONTACT_UP)
                handler = _acetate.EventConsumer.OnContactUp;

            if (handler != null && _tbw != null)
                _tbw.Dispatcher.BeginInvoke(handler, hWnd, iId, DraveZo.PointHelper.ConvertToClient(new System.IntPtr(hWnd), new Point(fX, fY)));
        }

        /// <summary>
        /// A touch on the show closes the toolbar's menu, brings the show forward and keeps timed
        /// animations from advancing the slide under the pen.
        /// </summary>
        private void helper_ContactDown(int hWnd, int contactId, Point pt)
        {
            if (_state != null)
            {
                _state.Handler_DismissContextMenu();
                _state.Handler_ActivateSlideShow();
                _state.Handler_CheckSlideTransition();
            }
            EraseUnderEraser(contactId, pt);
            _acetate.EventConsumer.OnContactDown(hWnd, contactId, pt);
        }

        private void helper_ContactMove(int hWnd, int contactId, Point pt)
        {
            EraseUnderEraser(contactId, pt);
            _acetate.EventConsumer.OnContactMove(hWnd, contactId, pt);
        }

        private void EraseUnderEraser(int contactId, Point pt)
        {
            DraveZo.InkTool tool = _toolSource.GetToolForPointerId(contactId);
            if (_state != null && tool != null && tool.ToolType == DraveZo.ToolType.Eraser)
            {
                _state.EraseAtPoint(pt);
            }
        }
    }
}
