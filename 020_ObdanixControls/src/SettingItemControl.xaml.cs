using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obdanix.Controls
{
    /// <summary>
    /// Tile of the settings page: an image over a label; a click reports the label.
    /// </summary>
    public partial class SettingItemControl : UserControl
    {
        public delegate void ClickHandler(string settingItemName);
        public event ClickHandler OnClick;

        public SettingItemControl()
        {
            InitializeComponent();
        }

        public string Label
        {
            get { return ItemLabel.Text; }
            set { ItemLabel.Text = value; }
        }

        public ImageSource ImageSource
        {
            get { return ItemImage.Source; }
            set { ItemImage.Source = value; }
        }

        private void ItemButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnClick != null)
                OnClick(Label);
        }
    }
}
