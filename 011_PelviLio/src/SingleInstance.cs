using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace PelviLio
{
    /// <summary>
    /// Window message ids, as NativeMethods.MessageHandler receives them.
    /// </summary>
    internal enum WM
    {
    }

    /// <summary>
    /// Keeps one instance per user. The first instance owns a named mutex and serves an IPC
    /// channel; a later one finds the mutex taken and passes its command line over the channel to
    /// the first, whose application gets it on its own thread.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : ISingleInstanceApp
    {
        private const string RemoteServiceName = "SingleInstanceApplicationService";
        private static Mutex _mutex;
        private static IpcServerChannel _channel;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string id = uniqueName + Environment.UserName;
            string channelName = id + ":SingleInstanceIPCChannel";
            bool firstInstance;
            Mutex mutex = new Mutex(true, id, out firstInstance);
            if (firstInstance)
            {
                _mutex = mutex;
                _channel = new IpcServerChannel(channelName, channelName);
                ChannelServices.RegisterChannel(_channel, false);
                // The service keeps this thread's dispatcher, the one the application runs on.
                RemotingServices.Marshal(new IPCRemoteService { Dispatcher = Dispatcher.CurrentDispatcher }, RemoteServiceName);
            }
            else
            {
                mutex.Close();
                IpcClientChannel client = new IpcClientChannel();
                ChannelServices.RegisterChannel(client, false);
                IPCRemoteService firstInstanceService = (IPCRemoteService)RemotingServices.Connect(typeof(IPCRemoteService), "ipc://" + channelName + "/" + RemoteServiceName);
                firstInstanceService.InvokeFirstInstance(new List<string>(Environment.GetCommandLineArgs()));
                ChannelServices.UnregisterChannel(client);
            }
            return firstInstance;
        }

        public static void Cleanup()
        {
            if (_mutex != null)
            {
                _mutex.Close();
                _mutex = null;
            }
            if (_channel != null)
            {
                ChannelServices.UnregisterChannel(_channel);
                _channel = null;
            }
        }

        private static void ActivateFirstInstance(IList<string> args)
        {
            if (Application.Current is TApplication app && app.SignalExternalCommandLineArgs(args) && Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Activate();
            }
        }

        private class IPCRemoteService : MarshalByRefObject
        {
            public Dispatcher Dispatcher;

            public void InvokeFirstInstance(IList<string> args)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<IList<string>>(ActivateFirstInstance), args);
            }

            /// <summary>
            /// Lives as long as the channel, with no lease.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
