using System.Net.NetworkInformation;
using System.Windows;


namespace MetaPiping.Communication
{
    /// <summary>
    /// Provides a method to check if the current system is connected to the internet.
    /// </summary>
    public static class Internet
    {
        /// <summary>
        /// Returns whether the current system is connected to the internet.
        /// </summary>
        public static bool Connected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
