// Stands in for the Windows API Code Pack's common open dialog (Microsoft.WindowsAPICodePack.Dialogs),
// which no registry serves: the members 007's DataSourcePage calls, handed on to the framework's
// WinForms folder and file dialogs.
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>The answer of a common file dialog.</summary>
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    /// <summary>Asks for a file, or for a folder when <see cref="IsFolderPicker"/> is set.</summary>
    public class CommonOpenFileDialog
    {
        /// <summary>Picks a folder instead of a file.</summary>
        public bool IsFolderPicker { get; set; }

        /// <summary>The chosen file or folder once the dialog answered Ok.</summary>
        public string FileName { get; private set; } = "";

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dialog.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }
            using (var dialog = new OpenFileDialog())
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return CommonFileDialogResult.Cancel;
                FileName = dialog.FileName;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
