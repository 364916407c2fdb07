using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace PelviLio
{
    /// <summary>
    /// A label that also raises a Click event.
    /// </summary>
    public class ClickableLabel : Label
    {
        #region Events

        /// <summary>
        /// Event that is raised on a mouse down and up pair on this control.
        /// 
        /// Registered event handlers are responsible for executing work that would 
        /// normally be the responsibility of this class.
        /// </summary>
        internal event EventHandler Click;

        #endregion

        #region Private members

        /// <summary>
        /// Set only by a press on this label. It keeps a release that started elsewhere from
        /// raising Click.
        /// </summary>
        private bool _bMouseDown;

        #endregion

        #region Overridden methods

        /// <summary>
        /// Handles the user pressing the left mouse button over the 
        /// element.
        /// </summary>
        /// <param name="e">A <see cref="MouseButtonEventArgs"/> that 
        /// contains event data.</param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            _bMouseDown = true;

            // Capturing the mouse means the release is delivered here even if the pointer has left
            // the label. The hit test then decides whether it counts as a click.
            CaptureMouse();
        }

        /// <summary>
        /// Justs adds action for MouseUp.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            // Raises Click only when the press started on this label and the release point is
            // still over it.
            if (_bMouseDown && InputHitTest(e.GetPosition(this)) != null)
            {

                if (Click != null)
                {
                    // External handlers run before OnClick, so subclass logic sees their effects.
                    Click(this, new EventArgs());
                }
                OnClick();
            }

            // Capture is released and the press flag cleared on every release, whether or not it
            // was a click.
            ReleaseMouseCapture();
            _bMouseDown = false;

        }

        /// <summary>
        /// Called when the label has been clicked; derived classes add their own behaviour.
        /// </summary>
        protected virtual void OnClick()
        {
        }
        #endregion

    }
}
