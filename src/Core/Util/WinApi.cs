using System.Net.NetworkInformation;

namespace Intuit.Applications.TI.Core.Util
{
    public static class WinApi
    {
        // The Windows call can't load on Linux: ask .NET whether any network is up.
        public static bool IsConnectedToInternet()
        {
            // True when any non-loopback interface is up, which doesn't prove the internet can be
            // reached.
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
