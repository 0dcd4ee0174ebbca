using System.IO;
using System.Windows;

namespace Obdanix.PostProcessing
{
    /// <summary>
    /// Shows a post-processing result file, read only, under its file name.
    /// </summary>
    public partial class ResultViewer : Window
    {
        public ResultViewer(string aFilename)
        {
            InitializeComponent();
            Title = Path.GetFileName(aFilename);
            txtResult.Text = File.ReadAllText(aFilename);
        }
    }
}
