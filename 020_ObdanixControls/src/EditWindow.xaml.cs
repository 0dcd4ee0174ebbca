using System.Windows;

namespace Obdanix.Helper
{
    /// <summary>
    /// Asks the user for one line of text.
    /// </summary>
    public partial class EditWindow : Window
    {
        public EditWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the window modally and returns the text entered, or "" when it is cancelled.
        /// </summary>
        public string ShowModal(string aTitle, string aPrompt, string aDefault, string aOk, string aCancel)
        {
            Title = aTitle;
            PromptText.Text = aPrompt;
            ValueText.Text = aDefault;
            OkButton.Content = aOk;
            CancelButton.Content = aCancel;
            ValueText.Focus();
            ValueText.SelectAll();
            return ShowDialog() == true ? ValueText.Text : "";
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
