using System;
using System.Collections.Generic;
using DraveZo;

namespace ObtaDor
{
	/// <summary>
	/// Holds the last known visible and hidden child lists for one parent window and reports the
	/// differences to a handler.
	/// </summary>
	internal class ChildWindowState
	{
		private ChildWindowChangeHandler _handler;
		private int _hWnd;
        public int HWND
        { 
            get { return _hWnd; }
        }

		public ChildWindowState(int hWnd, ChildWindowChangeHandler handler)
		{
			_hWnd = hWnd;
			// The list is built before the argument check, so a zero handle or null handler still
			// costs one native enumeration before the throw. It is built before the handler is
			// set, so the children already there are the baseline and are not reported as added.
			UpdateWindowList();
			_handler = handler;

			if (_hWnd == 0 || _handler == null)
			{
				throw new ArgumentException("Cannot create a ChildWindowState without specifying a valid window handle and delegate");
			}
		}

		public ChildWindowState(int hWnd)
		{
			_hWnd = hWnd;
			UpdateWindowList();
		}

		internal void Reset()
		{
			_handler = null;
			// The lists are cleared in place, so a list returned earlier by ChildWindows becomes
			// empty too.
			_childWindows.Clear();
			_hiddenChildWindows.Clear();
		}

		List<int> _childWindows = new List<int>();
		List<int> _hiddenChildWindows = new List<int>();

        public List<int> ChildWindows 
        {
            get { return _childWindows; }
        }

		/// <summary>
		/// Removals are reported from both the visible and the hidden lists, but additions only
		/// from the visible list. A child that stays hidden is never reported as added.
		/// </summary>
		internal void UpdateWindowList()
		{
			List<int> newChildWindows = NativeInteropMethods.GetChildWindows(new IntPtr(_hWnd));
			List<int> newHiddenChildWindows = NativeInteropMethods.GetHiddenChildWindows(new IntPtr(_hWnd));

			bool result;

			foreach(int oldChild in _childWindows)
			{
				// Contains is linear, so each comparison is O(old × new) in the number of
				// children.
				result = newChildWindows.Contains(oldChild); 
				if (!result && _handler != null)
				{
					_handler(_hWnd, oldChild, ChildWindowStateChangeType.ChildWindowRemoved);
				}
			}

			foreach (int oldChild in _hiddenChildWindows)
			{
				result = newHiddenChildWindows.Contains(oldChild);
				if (!result && _handler != null)
				{
					_handler(_hWnd, oldChild, ChildWindowStateChangeType.ChildWindowRemoved);
				}

			}

			foreach (int newChild in newChildWindows)
			{
				result = _childWindows.Contains(newChild);
				if (!result && _handler != null)
				{
					_handler(_hWnd, newChild, ChildWindowStateChangeType.ChildWindowAdded);
				}
			}

			// The lists are swapped after the callbacks, so a handler that reads ChildWindows
			// during a callback still sees the old list.
			_childWindows = newChildWindows;
			_hiddenChildWindows = newHiddenChildWindows;
		}


        /// <summary>
        /// Two states are equal when their handles match, whatever their handler or lists.
        /// </summary>
        public override bool Equals(object obj)
        {
			return obj != null && obj is ChildWindowState && this._hWnd == (obj as ChildWindowState)._hWnd;
        }

        public override int GetHashCode()
        {
            return _hWnd;
        }

		public override string ToString()
		{
			return "ChildWindowState for " + _hWnd + " - " + ((_childWindows != null) ? _childWindows.Count : 0) + " children";
		}
	}
}
