/*
 * Code-behind whose constructor builds the page's XAML-defined controls.
 */
using System.Runtime.CompilerServices;
using Commons = Obdanix.SDK;

namespace Obdanix.MetaPiping.Pages
{
    public partial class PythonPage
    {

        public PythonPage()
        {
            InitializeComponent();
        }

    }
}
