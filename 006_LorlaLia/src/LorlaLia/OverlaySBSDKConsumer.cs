/*
 * Connects an SBSDK consumer chain to delegates supplied by its owner. Contact-down events are
 * passed to the owner's handler and then to the base implementation. Window-registration updates
 * reach only the owner's handler.
 */
using System;
using DraveZo.SBSDK;
using DraveZo;
using System.Windows;

namespace LorlaLia
{
    public class OverlaySBSDKConsumer : SBSDKConsumer
    {
        protected Action<int, int, Point> _contactDownHandler;
        protected Action<int, bool> _registrationChangeHandler;
        protected IntPtr _hWndAcetate;

        public OverlaySBSDKConsumer(SBSDKConsumer nextConsumerInChain, IntPtr hWndAcetate, Action<int, int, Point> contactDownHandler, Action<int, bool> registrationChangeHandler) : base(nextConsumerInChain)
        {
            _contactDownHandler = contactDownHandler;
            _registrationChangeHandler = registrationChangeHandler;
            _hWndAcetate = hWndAcetate;
        }

        // support get and set for backwards compatability with
        // old interface
        public SBSDKConsumer NextConsumerInChain
        {
            get { return _nextInChain; }
            set { _nextInChain = value; }
        }

        /// <summary>
        /// After Reset, contact-down still reaches the base implementation, but registration
        /// updates are dropped entirely.
        /// </summary>
        public void Reset()
        {
            _contactDownHandler = null;
            _registrationChangeHandler = null;
        }

        public override void OnContactDown(int hWnd, int contactId, System.Windows.Point pt)
        {
            if (_contactDownHandler != null)
            {
                _contactDownHandler(hWnd, contactId, pt);
            }
            base.OnContactDown(hWnd, contactId, pt);
        }


        /// <summary>
        /// Unlike OnContactDown, this does not call the base implementation.
        /// </summary>
        public override void WindowRegistrationUpdated(int hWnd, bool bWasAttached)
        {
            if (_registrationChangeHandler != null)
            {
                _registrationChangeHandler(hWnd, bWasAttached);
            }
        }
    }
}
