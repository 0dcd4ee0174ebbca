using System.Windows;
using System.Windows.Controls;

namespace Obdanix.Agent
{
    /// <summary>
    /// Interaction logic for ChatGPTPage.xaml
    /// </summary>
    public partial class ChatGPTPage : Page
    {
        public ChatGPTPage()
        {
            InitializeComponent();
        }

        public delegate void SubmitHandler(string aInput);

		public event SubmitHandler OnSubmit;

        public delegate void StopHandler();

		public event StopHandler OnStop;

        public delegate void ClearHandler();

		public event ClearHandler OnClear;

        public void Submit_Click(object sender, RoutedEventArgs e)
        {
            // The whole box is sent, which includes any earlier answers that were streamed into
            // it. Nothing happens when there is no subscriber.
            OnSubmit?.Invoke( Input.Text );    // Handler OnSubmit exists or not, null.
        }

        public void Stop_Click(object sender, RoutedEventArgs e)
        {
            OnStop?.Invoke();    // Handler OnStop exists or not, null.
        }


        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the event is null and the click does nothing.
            OnClear?.Invoke();    // Handler OnClear exists or not, null.
         
        }
    }
}
