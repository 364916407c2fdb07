/*
 * Runs delegates on a WPF dispatcher, either asynchronously or blocking, through a shared IInvoker
 * that Init can replace with another implementation. The default invoker records the dispatcher of
 * the thread that creates it, so Init or the first static call belongs on the main UI thread.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace DraveZo
{
    public class MainThreadInvoker : IInvoker
    {
        private static IInvoker _invoker;
        private Dispatcher _mainThreadDispatcher;

        private MainThreadInvoker()
        {
            // CurrentDispatcher returns, or creates, the calling thread's dispatcher, so
            // constructing on a worker thread binds the invoker to that worker.
            this._mainThreadDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }

        public static void Init(IInvoker invoker = null)
        {
            _invoker = invoker != null ? invoker : new MainThreadInvoker();
        }

        public static DispatcherOperation BeginInvoke(Delegate method, params object[] args)
        {
            if (_invoker == null)
            {
                _invoker = new MainThreadInvoker();
            }

            return _invoker == null ? null : _invoker.ExecBeginInvoke(method, args);
        }

        public static object Invoke(Delegate method, params object[] args)
        {
            if (_invoker == null)
            {
                _invoker = new MainThreadInvoker();
            }

            return _invoker == null ? null : _invoker.ExecInvoke(method, args);
        }

        public DispatcherOperation ExecBeginInvoke(Delegate method, params object[] args)
        {
            if (this._mainThreadDispatcher == null)
            {
                // Fallback to the application's dispatcher, used only when none was captured.
                this._mainThreadDispatcher = Application.Current.Dispatcher;
            }

            return this._mainThreadDispatcher != null
       ? this._mainThreadDispatcher.BeginInvoke(method, args) : null;
        }

        public object ExecInvoke(Delegate method, params object[] args)
        {
            if (this._mainThreadDispatcher == null)
            {
                this._mainThreadDispatcher = Application.Current.Dispatcher;
            }

            return this._mainThreadDispatcher != null ? this._mainThreadDispatcher.Invoke(method, args) : null;
        }
    }
}
