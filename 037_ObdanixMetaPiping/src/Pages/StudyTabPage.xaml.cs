using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for StudyTabPage.xaml
    /// </summary>
    public partial class StudyTabPage : Page
    {
        public StudyTabPage()
        {
            InitializeComponent();
        }

        /// <summary>Set page title method</summary>
        /// <param name="aTitle">Page title to display</param>
        public void SetTitle (string aTitle) 
        {
            // Refers to the named TextBlock, which hides the page's own Title property.
            Title.Text = aTitle;
        }
    }
}
