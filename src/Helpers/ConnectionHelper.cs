/*
 * Asks the connectivity plug-in whether the device currently has a network connection.
 */
using Plugin.Connectivity;

namespace TelleDex.Helpers
{
    public class ConnectionHelper
    {
        public bool IsConnected
        {
            get { return CrossConnectivity.Current.IsConnected; }
        }
    }
}
