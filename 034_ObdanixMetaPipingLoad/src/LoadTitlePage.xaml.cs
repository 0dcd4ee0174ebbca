/*
 * Shows one description text, which the force and movement pages set through SetDescription after
 * hosting it in their title frames.
 */
namespace Obdanix.MetaPiping.Load
{
    using System.Runtime.CompilerServices;
    using System.Windows.Controls;

    public partial class LoadTitlePage : Page
    {
        public LoadTitlePage()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDescription(string aValue)
        {
            this.Description.Text = aValue;
        }
    }
}
