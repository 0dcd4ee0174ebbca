/*
 * Exposes a parameterless OnRunClick event that this page raises from its ChangeCandidate
 * routed-event handler.
 */
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for Graph_ScriptMenu_Page.xaml
    /// </summary>
    public partial class Graph_ScriptMenu_Page : Page
    {
        public delegate void RunClickHander();
        public event RunClickHander OnRunClick;

        public Graph_ScriptMenu_Page()
        {
            InitializeComponent();
        }

        #region Private Methods
        private void ChangeCandidate(object sender, RoutedEventArgs e)
        {
            // The check avoids calling a null delegate when nobody has subscribed.
            if (OnRunClick != null)
                OnRunClick();
        }
        #endregion
    }
}
