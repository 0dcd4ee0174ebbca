/*
 * A WPF page that shows a title and description and an optional database button whose clicks go to
 * a callback given at construction. The texts and the button's visibility can be changed later.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for TitlePage.xaml
    /// </summary>
    public partial class TitlePage : Page
    {
        /// <summary>
        /// Optional click callback, which may be null. It is called with the clicked button as its
        /// argument.
        /// </summary>
        System.Action<object> _onClickDatabaseButton;

        public TitlePage(string aTitle, string aDescription, bool aShowDatabaseButton = false, Action<object> aOnClickDatabaseButton = null)
        {
            this.InitializeComponent();

            this.Title.Text = aTitle;
            this.Description.Text = aDescription;
            this.ShowDatabaseButton(aShowDatabaseButton);

            _onClickDatabaseButton = aOnClickDatabaseButton;
        }

        private void DatabaseButton_Click(object sender, RoutedEventArgs e)
        {
            // With no callback, a click does nothing.
            if (_onClickDatabaseButton != null) _onClickDatabaseButton(sender);
        }

        /// <summary>
        /// Uses Hidden rather than Collapsed, so the button keeps its layout space while it is not
        /// shown.
        /// </summary>
        public void ShowDatabaseButton(bool aShowDatabaseButton)
            => DatabaseButton.Visibility = aShowDatabaseButton ? Visibility.Visible : Visibility.Hidden;

        public void SetTitle(string aTitle) => Title.Text = aTitle;

        public void SetDescription(string aDescription) => Description.Text = aDescription;
    }
}
