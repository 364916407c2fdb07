using System.Collections.Generic;
using System.Windows.Threading;
using System.Linq;
using DraveZo;

namespace ObtaDor
{
	/// <summary>
	/// Polls every registered parent window on the UI dispatcher and lets each one's state raise
	/// added or removed callbacks for its child windows.
	/// </summary>
	public class ChildWindowMonitor
	{
		private List<ChildWindowState> _changeHandlingDelegates = new List<ChildWindowState>();
		private DispatcherTimer _timer = new DispatcherTimer();

		public ChildWindowMonitor()
		{
			// 400 ms polling means a child window that appears and disappears between two ticks is
			// never reported.
			_timer.Interval = System.TimeSpan.FromMilliseconds(400);
			_timer.Tick += _timer_Tick;
			_timer.Start();
		}

		public void Shutdown()
		{
			_timer.Stop();
			_timer.Tick -= _timer_Tick;
		}

		void _timer_Tick(object sender, System.EventArgs e)
		{
			// The same lock as register and unregister, so the list cannot change while the
			// foreach enumerates it.
			lock (_changeHandlingDelegates)
			{
				foreach (ChildWindowState state in _changeHandlingDelegates)
				{
					state.UpdateWindowList();
				}
			}
		}

		public List<int> GetCurrentChildWindowList(int hWnd)
		{
			// Snapshot only: no handler is stored and nothing is registered, so later changes are
			// not reported.
			ChildWindowState state = new ChildWindowState(hWnd);
			return state.ChildWindows;
		}

		public List<int> RegisterWindowToMonitor(int hWnd, ChildWindowChangeHandler handler)
		{
			// The constructor enumerates the children before the window is added to the list, so
			// the returned list is the baseline and its children are not reported as added.
			ChildWindowState childWindowState = new ChildWindowState(hWnd, handler);
			lock (_changeHandlingDelegates)
			{
				_changeHandlingDelegates.Add(childWindowState);
			}
			return childWindowState.ChildWindows;
		}

		public void UnregisterWindow(int hWnd)
		{
			lock (_changeHandlingDelegates)
			{
				// ToArray copies the matches so Remove can run without breaking the query.
				// Registering the same handle twice leaves two entries, and both are removed here.
				ChildWindowState[] stateArray = _changeHandlingDelegates.Where(s => s.HWND == hWnd).ToArray();
				if (stateArray != null)
				{
					foreach (ChildWindowState state in stateArray)
					{
						// Clearing the handler stops any further callbacks from this state object.
						state.Reset();
						_changeHandlingDelegates.Remove(state);  
					}
				}
			}
		}

	}
}
