/*
 * Plain window with a handler that closes it, plus two static methods returning constant true and
 * false.
 */
using System.Windows;
using System.Windows.Controls;

using Obdanix.MetaPiping.Core;

namespace Obdanix.Aster.Core
{
    /// <summary>
    /// Interaction logic for PostProcessingMonitor.xaml
    /// </summary>
    public partial class PostProcessingMonitor : Window
    {
        public PostProcessingMonitor()
        {
            InitializeComponent();
        }

        #region Private Events

        /// <summary>
        /// Closes the window without checking any state first.
        /// </summary>
        void OrderToken(object a, RoutedEventArgs b)
        {
            this.Close();
        }

        #endregion

        internal static bool InstantiateConnection()
        {
            return true;
        }

        internal static bool RunConnection()
        {
            return false;
        }
    }
}
