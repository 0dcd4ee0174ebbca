using Obdanix.Reporting;
using Obdanix.SDK;
using Obdanix.Wrappers;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.FEA
{
    public partial class FEAReportingPage : Page
    {
        private IObdanixApplication m_Application;
        private string m_WorkingDirectory;
        private Action<string, string> m_OnReportingMethod;

        /// <summary>
        /// The template is always stored and reopened from aWorkingDirectory, while the table stays
        /// in its source folder; aOnReportingMethod receives both full paths.
        /// </summary>
        public FEAReportingPage(IObdanixApplication aApplication, string aWorkingDirectory, Action<string, string> aOnReportingMethod)
        {
            InitializeComponent();
            m_Application = aApplication;
            m_WorkingDirectory = aWorkingDirectory;
            m_OnReportingMethod = aOnReportingMethod;
        }

        private void SelectTemplateButton_Click(object sender, RoutedEventArgs e)
        {
            // find the word template report file in analysis folder. Copy it to runtime folder. Update the word template report file information.
            string templateSource, templateCopy; // word template doc from analysis folder; doc in runtime

            // search specific template document
            templateSource = new SelectDocumentWindow(m_Application, HierarchyVisiblePage.Template).ShowModal();
            if (templateSource == "") return; // cancelled

            // The copy keeps the source file name, so picking a different template with the same
            // name replaces the earlier copy.
            templateCopy = Path.Combine(m_WorkingDirectory, Path.GetFileName(templateSource));

            // File.Copy without overwrite throws if the target exists, so the old copy is removed
            // first; this fails if the file is open elsewhere.
            if (File.Exists(templateCopy)) // word template name occupied;
                File.Delete(templateCopy); // delete previous file

            File.Copy(templateSource, templateCopy); // 源文件 s 复制到指定的 t 文件
            TemplateTextbox.Text = Path.GetFileName(templateCopy); // 把复制过去的文件的名字返回给 TempateTextbox
            TemplateTextbox.Tag = m_WorkingDirectory;
        }



        private void OpenTemplateButton_Click(object sender, RoutedEventArgs e) // with open file logic!!!
        {
            // An empty textbox makes this the working directory itself, which File.Exists rejects,
            // so nothing opens.
            string templatePath = Path.Combine(m_WorkingDirectory, TemplateTextbox.Text);

            if (File.Exists(templatePath)) // word template doc exists
                System.Diagnostics.Process.Start(templatePath);
        }



        private void SelectTableButton_Click(object sender, RoutedEventArgs e)
        {
            // search data template document
            string tablePath = new SelectDocumentWindow(m_Application, HierarchyVisiblePage.Table).ShowModal();
            if (tablePath == "") return; // Data table template hasn't been selected.

            TableTextbox.Text = Path.GetFileName(tablePath);
            // The table is not copied, so its folder is kept in Tag and rejoined with the name
            // when the report runs.
            TableTextbox.Tag = Path.GetDirectoryName(tablePath);
        }



        private void RunReportButton_Click(object sender, RoutedEventArgs e)
        {
            string templatePath, tablePath;
            // Tag is checked too because the cast below needs a folder even when a name is
            // present.
            if (m_OnReportingMethod == null
                || TemplateTextbox.Text == "" // template has not been selected.
                || TableTextbox.Text == "" // data table has not been selected.
                || TableTextbox.Tag == null)
            {
                MessageBox.Show(m_Application.GetTranslated(StrategyVisitorWrapper.HiddenString(2888)));
                return;
            }

            // new and run report
            templatePath = Path.Combine(m_WorkingDirectory, TemplateTextbox.Text); // word template doc file path
            tablePath = Path.Combine((string)TableTextbox.Tag, TableTextbox.Text);  // data table file path

            // Either file may have been moved or deleted since selection, so both are checked
            // again just before the callback runs.
            if (!File.Exists(templatePath) || !File.Exists(tablePath))
            {
                // File Not Exist!
                MessageBox.Show(m_Application.GetTranslated(StrategyVisitorWrapper.HiddenString(2884)) + templatePath + StrategyVisitorWrapper.HiddenString(1076) + tablePath);
                return;
            }

            // The callback does the actual report work; this page only validates and hands over
            // the two paths.
            m_OnReportingMethod(templatePath, tablePath);
        }
        

        /// <summary>
        /// The report name is typed by hand and resolved against the working directory, not picked
        /// through a dialog.
        /// </summary>
        private void OpenReportButton_Click(object sender, RoutedEventArgs e)
        {
            // easy for knowing new report;
            string reportPath = Path.Combine(m_WorkingDirectory, ReportTextbox.Text);

            // check report
            if (File.Exists(reportPath))
                System.Diagnostics.Process.Start(reportPath);
        }
    }
}
