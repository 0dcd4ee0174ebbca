namespace Obdanix.MetaPiping.Pages {
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Obdanix.MetaPiping.Conception;
    using Obdanix.MetaPiping.Conception.Configurations;

    /// <summary>
    /// Interaction logic for BeamPage.xaml
    /// </summary>
    public partial class BeamPage : System.Windows.Controls.Page, Obdanix.MetaPiping.Conception.IObdanixLeftPage, System.Windows.Markup.IComponentConnector {

        // The control hookups are generated from BeamPage.xaml.
    }
}
