using System.Windows;
using Obdanix.SDK;

namespace Obdanix.Controls
{
    /// <summary>
    /// Window that a study or a script opens to show variables; its texts are translated through
    /// the application.
    /// </summary>
    public partial class VariableWindow : Window
    {
        private readonly IObdanixApplication m_Application;

        public VariableWindow(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
            InitializeComponent();
        }

        public void TranslateAll()
        {
            if (m_Application == null)
                return;
            Title = m_Application.GetTranslated("Variables");
            OkButton.Content = m_Application.GetTranslated("OK");
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
