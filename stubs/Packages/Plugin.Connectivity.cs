// Stand-in for the Xam.Plugin.Connectivity package, which no registry here serves: it reads the
// machine's network interfaces as the plug-in reads the phone's.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        /// <summary>
        /// Set by the host to take the device off the network, as airplane mode does.
        /// </summary>
        public bool AirplaneMode { get; set; }

        public bool IsConnected
        {
            get { return !AirplaneMode && NetworkInterface.GetIsNetworkAvailable(); }
        }
    }
}
