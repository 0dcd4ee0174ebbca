using System.Windows;
using System.Windows.Media;

namespace Obdanix.Controls
{
    /// <summary>
    /// Lets the user pick a colour with red, green and blue sliders; DrawingColor holds the colour
    /// shown on opening and, after OK, the one chosen.
    /// </summary>
    public partial class ColorWindow : Window
    {
        private System.Drawing.Color m_Color = System.Drawing.Color.Black;

        public ColorWindow()
        {
            InitializeComponent();
        }

        public System.Drawing.Color DrawingColor
        {
            get { return m_Color; }
            set
            {
                m_Color = value;
                RedSlider.Value = value.R;
                GreenSlider.Value = value.G;
                BlueSlider.Value = value.B;
                UpdatePreview();
            }
        }

        private System.Drawing.Color SliderColor()
        {
            return System.Drawing.Color.FromArgb(255, (int)RedSlider.Value, (int)GreenSlider.Value, (int)BlueSlider.Value);
        }

        private void UpdatePreview()
        {
            System.Drawing.Color color = SliderColor();
            Preview.Fill = new SolidColorBrush(Color.FromRgb(color.R, color.G, color.B));
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Preview != null && BlueSlider != null)
                UpdatePreview();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            m_Color = SliderColor();
            DialogResult = true;
        }
    }
}
