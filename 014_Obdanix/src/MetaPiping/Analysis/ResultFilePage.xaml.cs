/*
 * Shows a solver's result files for one study folder as paged text, with zoom, search across
 * pages, printing and a graph window for INI files. LoadFiles fills the file combo box, and
 * choosing a file reads it, splits it into pages at form-feed characters and keeps the non-blank
 * ones in m_pages. m_currentPage indexes that list and ScrollBar.Value mirrors it. The page
 * buttons, the Page Up and Page Down keys, the scroll bar and the cross-page search all change
 * that index and then call ShowCurrentPage to load the page into the editor. LoadFiles must run
 * first, since the other handlers combine the selected name with the stored study directory.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.SyntaxEditor.UI;
using Win = System.Windows.Controls;

namespace Obdanix.MetaPiping.Analysis
{
    /// <summary>
    /// Interaction logic for ResultFilePage.xaml
    /// </summary>
    public partial class ResultFilePage : Page
    {
        #region CString
        /// <summary>
        /// Keeps only files whose extension, leading dot included and compared case-sensitively, is
        /// one the solver reports, and whose base name is either the study folder's name or
        /// Strings.LoggerGlobals; for a folder named Pipe1 that means Pipe1 files and the logger
        /// file.
        /// </summary>
        public void LoadFiles(IObdanixSolver aSolver, String aStudyDirectory)
        {
            this.m_studyDirectory = aStudyDirectory;

            String studyName = Path.GetFileName(m_studyDirectory);
            List<String> extensions = aSolver.GetResultFileExtensions();
            cbFiles.Items.Clear(); var filePaths = Directory.GetFiles(aStudyDirectory);
            for (int i = 0; i < filePaths.Length; i++)
            {
                string filePath = filePaths[i];
                String name = Path.GetFileNameWithoutExtension(filePath);
                String extension = Path.GetExtension(filePath);

                if (extensions.Contains(extension) && (name == studyName || name == Strings.LoggerGlobals))
                {
                    cbFiles.Items.Add(Path.GetFileName(filePath));
                }
            }
            if (cbFiles.Items.Count > 0)
            {
                // Selecting the first entry changes the combo box selection, which is what reads a
                // file into the editor.
                cbFiles.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// After this m_pages is empty, so ShowCurrentPage does nothing until another file is read.
        /// </summary>
        public void ClearFiles()
        {
            cbFiles.Items.Clear();
            FileEditor.Document = new Telerik.Windows.SyntaxEditor.Core.Text.TextDocument();
            ScrollBar.Maximum = 0;
            ScrollBar.Value = 0;
            m_currentPage = 0;
            this.m_pages.Clear();
        }

        private void OnFileSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no selection, for example after the items are cleared, the view is reset
            // instead of reading a file.
            if (cbFiles.SelectedIndex == -1) { ClearFiles(); return; }
            String filePath = Path.Combine(m_studyDirectory, (String)cbFiles.SelectedItem);
            String content = File.ReadAllText(filePath, Encoding.GetEncoding(Strings.DefaultEncoding));

            // Form feeds separate pages, blank pages are dropped and leading whitespace is
            // trimmed, so the text "A\f\fB" gives the two pages "A" and "B" and a scroll bar range
            // of 0 to 1.
            m_pages = new List<string>(content.Split('\f'));
            m_pages = m_pages.Where(page => !String.IsNullOrWhiteSpace(page)).Select(page => page.TrimStart()).ToList();
            m_currentPage = 0;
            ScrollBar.Maximum = m_pages.Count - 1;
            ScrollBar.Value = 0;
            ShowCurrentPage();
            // The graph button is shown only when the extension equals Strings.IniExtension
            // exactly.
            if (Path.GetExtension(filePath) == Strings.IniExtension) { graphButton.Visibility = Visibility.Visible; }
            else { graphButton.Visibility = Visibility.Collapsed; }
        }

        private void ShowCurrentPage()
        {
            // An index past the end, which is any index when m_pages is empty, leaves the editor
            // and the page label unchanged.
            if (m_pages.Count <= m_currentPage) { return; }
            if (m_currentPage < m_pages.Count)
            {
                FileEditor.Document = new Telerik.Windows.SyntaxEditor.Core.Text.TextDocument(m_pages[m_currentPage]);
            }
            // The label is 1-based: index 0 of three pages is formatted with 1 and 3.
            PageTextBlock.Text = String.Format(Strings.InitPage, m_currentPage + 1, m_pages.Count);
        }
        #endregion
        public ResultFilePage()
        {
            InitializeComponent();
        }

        #region WInternals

        private String m_studyDirectory;
        private List<String> m_pages = new List<String>();
        /// <summary>
        /// Zero-based index into m_pages; ScrollBar.Value is kept equal to it.
        /// </summary>
        private int m_currentPage;

        /// <summary>
        /// Starts at 1, the editor's unscaled zoom, so the first zoom in goes to 1.05.
        /// </summary>
        private double m_zoom = 1.0;
        #endregion

        #region Callbacks
        private void OnZoomIn(object sender, RoutedEventArgs e)
        {
            // Each step adds 0.05, with no upper limit.
            m_zoom += 0.05;
            FileEditor.ZoomTo(m_zoom);
        }

        private void OnZoomOut(object sender, RoutedEventArgs e)
        {
            // Zooming out stops once the factor is below 0.4, so from 1.0 it goes down to about
            // 0.35.
            if (m_zoom >= 0.4)
            {
                m_zoom -= 0.05;
                FileEditor.ZoomTo(m_zoom);
            }
        }

        private void OnPreviousPage(object sender, RoutedEventArgs e)
        {
            if (m_currentPage > 0)
            {
                m_currentPage--;
                ShowCurrentPage();
                // Moves the scroll bar thumb to the new page.
                ScrollBar.Value = m_currentPage;
            }
        }

        private void OnNextPage(object sender, RoutedEventArgs e)
        {
            if (m_currentPage < m_pages.Count - 1)
            {
                m_currentPage++;
                ShowCurrentPage();
                ScrollBar.Value = m_currentPage;
            }
        }
        
        /// <summary>
        /// Page Up (Key.Prior) and Page Down (Key.Next) page through the file; the page handlers
        /// get null arguments because they do not read them.
        /// </summary>
        public void DetectedKeyDown(KeyEventArgs aKeyEventArgs)
        {
            var key = aKeyEventArgs.Key;
            if (key == Key.Prior)
            {
                OnPreviousPage(null, null);
            }
            else if (key == Key.Next)
            {
                OnNextPage(null, null);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Runs after the editor's own search, and only when nothing was found on the current page
        /// and there is more than one page; it then checks the other pages in order, ignoring case.
        /// </summary>
        private void OnTextSearched(object sender, TextSearchedEventArgs e)
        {
            var foundSpan = e.FoundSpan;
            if (foundSpan == null && m_pages.Count > 1)
            {
                int startPage = m_currentPage;
                for (int i = 0; i < m_pages.Count; i++)
                {
                    // Moves to the following page and wraps to the first; with three pages and
                    // page 1 current, pages 2, 0 and then 1 are checked, so the current page comes
                    // last.
                    int startIndex = (startPage + 1) >= m_pages.Count ? 0 : startPage + 1;
                    startPage = startIndex;
                    if (m_pages[startPage].IndexOf(e.SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        m_currentPage = startPage;
                        ScrollBar.Value = m_currentPage;
                        ShowCurrentPage();
                        // The match is found again in the newly loaded text from offset 0, and the
                        // handler is called again with that span; a non-null span skips the page
                        // search.
                        var span = FileEditor.Find(e.SearchText, 0);
                        OnTextSearched(sender, new TextSearchedEventArgs(e.SearchText, span, true));
                        break;
                    }
                }
            }
        }

        private void OnScroll(object sender, Win.Primitives.ScrollEventArgs e)
        {
            // The scroll value is truncated to a page index, so 2.7 selects page 2.
            m_currentPage = (int)e.NewValue;
            ShowCurrentPage();
        }
        #endregion

        #region Printing
        private void OnPrint(object sender, RoutedEventArgs e)
        {
            //Open Print Dialog
            if (cbFiles.SelectedIndex == -1)
                return;
            PrintDialog printDialog = new PrintDialog();
            Nullable<bool> result = printDialog.ShowDialog();

            if (result.GetValueOrDefault() == true)
            {
                //Set printDialog Properties
                FlowDocument document = new FlowDocument();
                //sets the type size for the report
                document.PageWidth = printDialog.PrintableAreaWidth;
                document.PageHeight = printDialog.PrintableAreaHeight;
                // The column spans the printable width minus 120, and because its width is fixed,
                // each page holds one column.
                document.ColumnWidth = (printDialog.PrintableAreaWidth - 120);
                document.IsColumnWidthFlexible = false;
                document.PagePadding = new Thickness(60, 90, 30, 60);
                // Scales the print font by the current zoom; before any zooming m_zoom is 1, so the
                // editor's font size is used as is.
                document.FontSize = (this.FileEditor.FontSize * m_zoom);
                document.FontFamily = new FontFamily(Strings.DocFontFamily);

                //loop through the Reports strings and create new pages with the given text
                foreach (var item in m_pages)
                {
                    Paragraph paragraph = null;
                    // Each page is cut at "**** ", "\r " and " ****", which are dropped. Each
                    // piece becomes a zero-margin paragraph holding a TextBlock that does not
                    // wrap, so long lines are not folded.
                    String[] segments = item.Split(new String[] { "**** ", "\r ", " ****" }, StringSplitOptions.None);
                    for (int i = 0; i < segments.Length; i++)
                    {
                        string segment = segments[i];
                        paragraph = new Paragraph();
                        paragraph.Margin = new Thickness(0);
                        paragraph.Inlines.Add(new TextBlock
                        {
                            Text = segment,
                            TextWrapping = TextWrapping.NoWrap,
                        });
                        document.Blocks.Add(paragraph);
                    }

                    //Create a new page by sectionalizing the blocks 
                    if (paragraph != null && m_pages.IndexOf(item) < m_pages.Count - 1)
                    {
                        System.Windows.Documents.Section sec = new System.Windows.Documents.Section();
                        sec.BreakPageBefore = true;
                        document.Blocks.Add(sec);
                    }
                }
                // The header text comes from Strings.ReportTitle, filled with the file name and
                // the current time.
                Obdanix.Helper.HeaderedFlowDocumentPaginator paginator = new Obdanix.Helper.HeaderedFlowDocumentPaginator(document, string.Format(Strings.ReportTitle, (string)cbFiles.SelectedItem, DateTime.Now), 60, 60);
                // The file name is also given as the print job's description.
                printDialog.PrintDocument(paginator, (String)cbFiles.SelectedItem);
            }
        }

        #endregion

        #region CreateGraphInfo

        private void OnShowGraph(object sender, RoutedEventArgs e)
        {
            if (cbFiles.SelectedIndex == -1)
                return;
            String testPath = Path.Combine(m_studyDirectory, (String)cbFiles.SelectedItem);

            // The graph window opens modally, and only if the selected file still exists.
            if (File.Exists(testPath))
            {
                Obdanix.Metapiping.Analysis.TransientWindow transientWindow = new Obdanix.Metapiping.Analysis.TransientWindow(testPath);
                transientWindow.ShowDialog();
            }
        }
        #endregion
    }
}
