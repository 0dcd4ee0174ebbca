/*
 * Lets a user pick an input file, run an external executable on it and view the output in a text
 * editor, with every file name resolved against one study directory. The setters must be called
 * before the buttons are used, because the handlers build paths from m_CurrentStudyDirectory and
 * start the programs at m_POSTR_ExecutablePath and m_TextEditor. Picking a file copies it into the
 * study directory. Running writes a control file, passes that file's path to the executable on
 * standard input, waits for it to exit, then opens the file it produced. Both actions end by
 * raising OnFileChange with the input and result names.
 */
using Obdanix.PipeStress.MetaPiping.Polices;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obdanix.MetaPiping.Pages
{
    public partial class Graph_POS_Page : Page
    {
        /// <summary>
        /// Carries the input file name and the result file name; the result is empty when only a
        /// new input was picked.
        /// </summary>
        public delegate void FileChangeHander(string filename, string resultfilename);

        public event FileChangeHander OnFileChange;

        /// <summary>
        /// Base folder for every relative name the page shows; while it is null, Path.Combine in
        /// the handlers throws.
        /// </summary>
        private string m_CurrentStudyDirectory;
        private string m_POSTR_ExecutablePath;
        private string m_TextEditor;

        #region Page

        public Graph_POS_Page()
        {
            InitializeComponent();
        }

        #endregion Page

        #region Callback

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each handler returns at once when InitWatcher reports true for its own index.
            if (WrapperWatcher.InitWatcher(0))
                return;

            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = string.Format(WrapperWatcher.HiddenString(0), Filter.Text);

            if (dialog.ShowDialog() == true)
            {
                var filename = Path.GetFileName(dialog.FileName);
                var fullname = Path.Combine(m_CurrentStudyDirectory, filename);

                // Copies only when the chosen file is not already the study-directory file, so
                // such a file is never deleted and then copied onto itself.
                if (!string.Equals(Path.GetFullPath(dialog.FileName), Path.GetFullPath(fullname), System.StringComparison.OrdinalIgnoreCase))
                {
                    if (System.IO.File.Exists(fullname))
                        System.IO.File.Delete(fullname);

                    System.IO.File.Copy(dialog.FileName, fullname);
                }

                if (OnFileChange != null)
                    OnFileChange(filename, "");
            }
        }

        public void SetFilename(string aFilename)
        {
            File.Text = aFilename;
        }

        public string GetFilename()
        {
            return File.Text;
        }

        public void SetTitle(string aTitle)
        {
            Title.Text = aTitle;
        }

        public void SetFilter(string aFilter)
        {
            Filter.Text = aFilter;
        }

        public void SetFilterEnabled(bool aValue)
        {
            Filter.IsEnabled = aValue;
        }

        public void SetButtonEnabled(bool aValue)
        {
            // The picker and the run button are always set to opposite states.
            Button.IsEnabled = aValue;
            RunButton.IsEnabled = !aValue;
        }

        public void SetPOSTR(string aExecutablePath)
        {
            m_POSTR_ExecutablePath = aExecutablePath;
        }

        public void SetTextEditor(string aTextEditor)
        {
            m_TextEditor = aTextEditor;
        }

        public void SetCurrentStudyDirectory(string aDirectory)
        {
            m_CurrentStudyDirectory = aDirectory;
        }

        public void SetResultFilename(string aFilename)
        {
            ResultFilename.Text = aFilename;
        }

        private void RunButton_Click(object sender, RoutedEventArgs e)
        {
            if (WrapperWatcher.InitWatcher(4))
                return;

            // Cleared first so that, if the executable or the input is missing, listeners receive
            // an empty result name.
            ResultFilename.Text = "";

            var fullname = Path.Combine(m_CurrentStudyDirectory, GetFilename());

            if (System.IO.File.Exists(m_POSTR_ExecutablePath) && System.IO.File.Exists(fullname))
            {
                // If the first candidate is absent, falls back to a file named after the study
                // folder itself, e.g. folder "Study1" gives "Study1" followed by the suffix
                // string.
                var node = Path.Combine(m_CurrentStudyDirectory, WrapperWatcher.HiddenString(4));
                if (!System.IO.File.Exists(node))
                    node = Path.Combine(m_CurrentStudyDirectory, Path.GetFileName(m_CurrentStudyDirectory) + WrapperWatcher.HiddenString(8));

                // Both output names keep the input's directory and base name and change only the
                // extension.
                var isofull = Path.ChangeExtension(fullname, WrapperWatcher.HiddenString(12));
                var extrafull = Path.ChangeExtension(fullname, WrapperWatcher.HiddenString(16));
                var postrfull = Path.Combine(m_CurrentStudyDirectory, WrapperWatcher.HiddenString(20));

                // The false argument overwrites any earlier control file instead of appending to
                // it.
                StreamWriter output = new StreamWriter(postrfull, false, Encoding.GetEncoding(WrapperWatcher.HiddenString(24)));
                {
                    output.WriteLine(WrapperWatcher.HiddenString(28));
                    output.WriteLine(WrapperWatcher.HiddenString(32));
                    output.WriteLine(WrapperWatcher.HiddenString(36) + Path.GetFileName(node));
                    output.WriteLine(WrapperWatcher.HiddenString(40) + File.Text);
                    output.WriteLine(WrapperWatcher.HiddenString(44) + Path.GetFileName(isofull));
                    output.WriteLine(WrapperWatcher.HiddenString(48) + Path.GetFileName(extrafull));
                    output.WriteLine(WrapperWatcher.HiddenString(52));
                    output.Close();
                }

                Process process = new Process();

                process.StartInfo.FileName = m_POSTR_ExecutablePath;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                process.StartInfo.CreateNoWindow = false;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = false;
                process.StartInfo.WorkingDirectory = m_CurrentStudyDirectory;

                process.Start();

                process.StandardInput.AutoFlush = true;
                // The executable receives the control file's full path on standard input, followed
                // by an empty line.
                process.StandardInput.WriteLine(postrfull);
                process.StandardInput.WriteLine();

                // Blocks the UI thread until the executable exits.
                process.WaitForExit();

                SetResultFilename(Path.GetFileName(isofull));
                // Reuses the double-click handler, which never reads its event argument, to open
                // the new result at once.
                TextBox_MouseDoubleClick(ResultFilename, null);
            }

            if (OnFileChange != null)
                OnFileChange(GetFilename(), ResultFilename.Text);
        }

        private void TextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (WrapperWatcher.InitWatcher(8))
                return;

            var tb = sender as TextBox;
            var file = tb.Text;

            if (file == "")
                return;

            var full = Path.Combine(m_CurrentStudyDirectory, file);

            if (!System.IO.File.Exists(full))
                return;

            // For the result box only, shows a warning when the node file was written more
            // recently than the result file.
            if (ResultFilename.Equals(sender))
            {
                var node = Path.Combine(m_CurrentStudyDirectory, WrapperWatcher.HiddenString(4));
                if (!System.IO.File.Exists(node))
                    node = Path.Combine(m_CurrentStudyDirectory, Path.GetFileName(m_CurrentStudyDirectory) + WrapperWatcher.HiddenString(8));

                if (System.IO.File.Exists(node) && System.IO.File.GetLastWriteTime(node) > System.IO.File.GetLastWriteTime(full))
                    MessageBox.Show(WrapperWatcher.HiddenString(56));
            }

            // Puts the same string before and after the full path to form the editor's argument.
            var args = WrapperWatcher.HiddenString(60) + full + WrapperWatcher.HiddenString(60);
            Process.Start(m_TextEditor, args);
        }

        #endregion Callback
    }
}
