using System.Collections.Generic;
using System.Windows;

namespace Obdanix.Helper
{
    /// <summary>
    /// Asks the user to pick one entry of a list.
    /// </summary>
    public partial class ComboWindow : Window
    {
        public ComboWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the window modally with aSelected picked first; returns the index picked, or -1
        /// when it is cancelled.
        /// </summary>
        public int ShowModal(string aTitle, string aPrompt, List<string> aItems, int aSelected, string aOk = "OK", string aCancel = "Cancel")
        {
            Title = aTitle;
            PromptText.Text = aPrompt;
            ValueCombo.ItemsSource = aItems;
            ValueCombo.SelectedIndex = aSelected;
            OkButton.Content = aOk;
            CancelButton.Content = aCancel;
            return ShowDialog() == true ? ValueCombo.SelectedIndex : -1;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
