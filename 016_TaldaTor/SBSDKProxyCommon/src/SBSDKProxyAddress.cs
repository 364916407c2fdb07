using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace SBSDKProxyCommon
{
    /// <summary>
    /// TaldaTor's address and binding, read the same way by the service and its clients. The
    /// address is the named pipe unless the environment variable VELLEVIO_SBSDKPROXY_ADDRESS names
    /// another, e.g. net.tcp://127.0.0.1:8741/vellevioservices_sbsdk (Mono carries no calls over
    /// net.pipe). The endpoint is EndpointName under that address.
    /// </summary>
    public static class SBSDKProxyAddress
    {
        public const string Setting = "VELLEVIO_SBSDKPROXY_ADDRESS";
        public const string EndpointName = "SBSDKProxyPipe";

        public static Uri BaseAddress
        {
            get { return new Uri(Environment.GetEnvironmentVariable(Setting) ?? "net.pipe://localhost/vellevioservices_sbsdk"); }
        }

        public static EndpointAddress Endpoint(Uri baseAddress)
        {
            return new EndpointAddress(baseAddress.ToString().TrimEnd('/') + "/" + EndpointName);
        }

        public static Binding CreateBinding(Uri baseAddress, int maxStringContentLength)
        {
            if (baseAddress.Scheme == Uri.UriSchemeNetTcp)
            {
                NetTcpBinding tcp = new NetTcpBinding(SecurityMode.None);
                tcp.ReaderQuotas.MaxStringContentLength = maxStringContentLength;
                return tcp;
            }
            NetNamedPipeBinding pipe = new NetNamedPipeBinding();
            pipe.ReaderQuotas.MaxStringContentLength = maxStringContentLength;
            return pipe;
        }
    }
}
