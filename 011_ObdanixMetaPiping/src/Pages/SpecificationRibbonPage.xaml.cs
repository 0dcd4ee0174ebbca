using Obdanix.Lists;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Lógica de interacción para SpecificationRibbonPage.xaml
    /// </summary>
    public partial class SpecificationRibbonPage : Page
    {
        public SpecificationRibbonPage()
        {
            InitializeComponent();
        }

    }
}
