// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog (Windows API Code Pack):
// only the members 003 calls (a folder picker), shown with the framework's own folder dialog.
using System;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog : IDisposable
    {
        public bool IsFolderPicker { get; set; }
        public bool EnsurePathExists { get; set; }
        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            using var dlg = new System.Windows.Forms.FolderBrowserDialog { Description = Title, SelectedPath = InitialDirectory ?? string.Empty };
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return CommonFileDialogResult.Cancel;
            FileName = dlg.SelectedPath;
            return CommonFileDialogResult.Ok;
        }

        public void Dispose()
        {
        }
    }
}
