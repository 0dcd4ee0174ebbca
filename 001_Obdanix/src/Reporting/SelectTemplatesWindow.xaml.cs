/*
 * A modal dialog for choosing a template document and a table document. Each browse handler opens
 * a SelectDocumentWindow on the matching hierarchy page, keeps the full path that ShowModal
 * returns in a public field, and shows only its file name in the text box. OK sets DialogResult to
 * true and Cancel sets it to false, and both close the window; the caller then reads
 * TemplateFilename and TableFilename. OK does not require either choice, so a field may still hold
 * its initial empty string.
 */
#region Using Directives
using System.IO;
using System.Windows;

using Obdanix.Reporting.Consumers;

using Obdanix.SDK;
#endregion Using Directives

namespace Obdanix.Reporting
{
    public partial class SelectTemplatesWindow : Window
    {
        /// <summary>
        /// Handed to every document picker this window opens.
        /// </summary>
        private IObdanixApplication m_Application;
        public string TemplateFilename;
        public string TableFilename;

        public SelectTemplatesWindow(IObdanixApplication aApplication)
        {
            InitializeComponent();
            m_Application = aApplication;
            TemplateFilename = "";
            TableFilename = "";
        }
        #region TemplateBrowseButton_Click
        /// <summary>
        /// Lets the user pick the template document
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TemplateBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            SelectDocumentWindow sd = new SelectDocumentWindow(m_Application, HierarchyVisiblePage.Template);
            // The picker's result replaces any earlier template choice unconditionally.
            TemplateFilename = sd.ShowModal();
            // Only the name is shown, so a path ending in \docs\a.docx displays a.docx, while the
            // field keeps the full path.
            TemplateTextBox.Text = Path.GetFileName(TemplateFilename);

        }
        #endregion TemplateBrowseButton_Click
        #region TableBrowseButton_Click
        /// <summary>
        /// Lets the user pick the table document
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TableBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            SelectDocumentWindow sd = new SelectDocumentWindow(m_Application, HierarchyVisiblePage.Table);
            TableFilename = sd.ShowModal();
            TableTextBox.Text = Path.GetFileName(TableFilename);
        }
        #endregion TableBrowseButton_Click
        #region OKButton_Click
        /// <summary>
        /// OK button Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // True tells the code that opened this dialog that the choices were accepted.
            this.DialogResult = true;
            this.Close();
        }
        #endregion OKButton_Click
        #region CancelButton_Click
        /// <summary>
        /// Cancel button Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        #endregion CancelButton_Click
    }
}
