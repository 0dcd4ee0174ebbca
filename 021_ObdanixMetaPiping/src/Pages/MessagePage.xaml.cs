/*
 * Shows a single message string on a WPF page; callers construct it, then pass the text through
 * SetMessage.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for MessagePage.xaml
    /// </summary>
    public partial class MessagePage : Page
    {

        public MessagePage()
        {
            // Builds the XAML-declared elements, so Message exists only after this call.
            InitializeComponent();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMessage(string aMessage)
        {
            this.Message.Text = aMessage;
        }
    }
}
