/*
 * Lets the user pick the share and private data folders and choose whether reports and exports are
 * shared, writing each change straight into the Settings object taken from the parent
 * PopupSettings. Typed paths and paths picked in the folder dialog both go through
 * TxtFolder_LostFocus. That handler trims the path, offers to create a missing folder, rejects
 * equal share and private folders and decides whether a folder may be cleared. The sharing radio
 * buttons are usable only while a share path is set, and controls are disabled when both
 * IsLockLocalUser and IsSecureRemoteInstall are true.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Interaction logic for PageSettingsFolders.xaml
    /// </summary>
    public partial class PageSettingsFolders : Page
    {
        /// <summary>
        /// Compared with PopupInformation.ClickButton in CreateSettingsFolder; any other result
        /// lets the typed path be kept without creating the folder.
        /// </summary>
        const int CLICK_BUTTON_YES = 1;
        const int CLICK_BUTTON_CANCEL = -1;

        private PopupSettings parent;
        private Settings settings;

        public PageSettingsFolders(PopupSettings parent)
        {
            InitializeComponent();

            this.parent = parent;
            settings = parent.Settings;

            Loaded += Page_Loaded;

            btnShareFolder.Click += BtnBrowse_Click;
            btnClearShareFolder.Click += BtnClearShareFolder_Click;
            btnPrivateFolder.Click += BtnBrowse_Click;

            txtPrivateFolder.GotFocus += TxtBox_GotFocus;
            txtShareFolder.GotFocus += TxtBox_GotFocus;
            txtPrivateFolder.LostFocus += TxtFolder_LostFocus;
            txtShareFolder.LostFocus += TxtFolder_LostFocus;

            rbReportsYes.Click += RbReports_Click;
            rbReportsNo.Click += RbReports_Click;
            rbExportYes.Click += RbExport_Click;
            rbExportNo.Click += RbExport_Click;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            txtShareFolder.Text = settings.PathShareFolder;
            txtPrivateFolder.Text = settings.PathPrivateFolder;

            rbReportsYes.IsChecked = settings.IsReportsShared;
            rbExportYes.IsChecked = settings.IsExportsShared;

            // The buttons are disabled only when both flags are true; if either one is false they
            // stay usable.
            btnClearShareFolder.IsEnabled = btnShareFolder.IsEnabled = btnPrivateFolder.IsEnabled = (!settings.IsLockLocalUser || !settings.IsSecureRemoteInstall);

            // An empty or blank share path disables all four sharing radio buttons.
            if (string.IsNullOrEmpty(settings.PathShareFolder.Trim()))
            {
                rbReportsNo.IsEnabled = rbReportsYes.IsEnabled = rbExportNo.IsEnabled = rbExportYes.IsEnabled = false;
            }
            else
            {
                rbReportsNo.IsEnabled = rbReportsYes.IsEnabled = rbExportNo.IsEnabled = rbExportYes.IsEnabled = (!settings.IsLockLocalUser || !settings.IsSecureRemoteInstall);

                // The ToEHR export destination forces both sharing flags to false in the settings
                // themselves, not just in the UI, and locks the radio buttons even when a share
                // path is set.
                if (settings.ExportDestination == ExportDestination.ToEHR)
                {
                    rbReportsNo.IsChecked = rbExportNo.IsChecked = true;

                    settings.IsReportsShared = settings.IsExportsShared = false;

                    rbReportsNo.IsEnabled = rbReportsYes.IsEnabled = false;
                    rbExportNo.IsEnabled = rbExportYes.IsEnabled = false;
                }
            }
        }

        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnPrivateFolder)
            {
                var path = settings.PathPrivateFolder;
                // GetPath opens the picker at the current path. On success the box gets the new
                // path and the lost-focus handler is called directly with null arguments, so a
                // picked path passes the same checks as a typed one.
                if (GetPath(FindResource("m_privateDataStorage").ToString(), ref path))
                {
                    txtPrivateFolder.Text = path;
                    TxtFolder_LostFocus(txtPrivateFolder, null);
                }

                // Focus returns to the box whether or not the dialog was confirmed, and
                // TxtBox_GotFocus then selects its text.
                txtPrivateFolder.Focus();
            }
            else if (sender == btnShareFolder)
            {
                var path = settings.PathShareFolder;
                if (GetPath(FindResource("m_shareDataStorage").ToString(), ref path))
                {
                    txtShareFolder.Text = path;
                    TxtFolder_LostFocus(txtShareFolder, null);
                }

                txtShareFolder.Focus();
            }
        }

        private void BtnClearShareFolder_Click(object sender, RoutedEventArgs e)
        {
            txtShareFolder.Text = string.Empty;
            TxtFolder_LostFocus(txtShareFolder, null);
        }

        private void RbExport_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; the cast relies on the two-state radio button never
            // reporting null.
            settings.IsExportsShared = (bool)rbExportYes.IsChecked;
        }

        private void RbReports_Click(object sender, RoutedEventArgs e)
        {
            settings.IsReportsShared = (bool)rbReportsYes.IsChecked;
        }

        private void TxtFolder_LostFocus(object sender, RoutedEventArgs e)
        {
            var txtBox = (TextBox)sender;

            // Only the trimmed text is validated and stored.
            var path = txtBox.Text.Trim();

            if (!string.IsNullOrEmpty(path))
            {
                // For a missing folder the user is asked first. Cancel makes CreateSettingsFolder
                // return true and the handler stops with the text reverted; Yes creates the
                // folder; any other answer continues and stores the path even though the folder is
                // absent.
                if (!FileHelper.CheckDirectoryExists(path) && CreateSettingsFolder(txtBox, path))
                    return;

                if (txtBox == txtShareFolder)
                    UpdateShareFolderPath(path);
                else
                    UpdatePrivateFolderPath(path);
            }
            else
                SettingsFolderPathNotDefined(txtBox);
        }

        private void TxtBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
                ((TextBox)sender).SelectAll();
        }

        private void BtnAdvance_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is placed 50 units right of and below the parent's top-left corner. Only
            // a true result writes its temperature compensation choice back into the settings.
            var dialogAdvSettings = new DialogAdvancedSettings(settings)
            {
                Left = parent.Left + 50,
                Top = parent.Top + 50
            };

            var dlgResult = dialogAdvSettings.ShowDialog();
            if (dlgResult.HasValue)
            {
                if (dlgResult.Value == true)
                {
                    settings.IsTemperatureCompensationEnabled = dialogAdvSettings.IsTemperatureCompensationEnabled;
                }
            }
        }

        /// <summary>
        /// Shows a folder picker titled with m_FolderUseLabel followed by label. On OK it returns
        /// true and puts the chosen folder in newPath; otherwise it clears newPath and returns
        /// false, so callers ignore it. The dialog is disposed on both paths.
        /// </summary>
        private bool GetPath(string label, ref string newPath)
        {
            bool isOk = false;

            var dlg = new CommonOpenFileDialog()
            {
                IsFolderPicker = true,
                EnsurePathExists = true,
                Title = string.Format("{0} {1}", FindResource("m_FolderUseLabel"), label),
                InitialDirectory = newPath
            };

            if (dlg.ShowDialog() == CommonFileDialogResult.Ok)
            {
                isOk = true;
                newPath = dlg.FileName;
            }
            else
            {
                newPath = string.Empty;
            }

            dlg.Dispose();

            return isOk;
        }

        private void UpdatePrivateFolderPath(string path)
        {
            // The stored share path is lowercased and trimmed, and the new path was already
            // trimmed by the caller. For example, a share path "D:\Data" rejects a private
            // "d:\data", and the box reverts to the stored private path.
            if (settings.PathShareFolder.ToLower().Trim() == path.ToLower())
            {
                new PopupInformation(FindResource("m_PrivFolderDesignateDifferentLockation").ToString(),
                    FindResource("m_DatastoreSettings").ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error).ShowDialog();

                txtPrivateFolder.Text = settings.PathPrivateFolder;
            }
            else
                settings.PathPrivateFolder = path;
        }

        private void UpdateShareFolderPath(string path)
        {
            if (settings.PathPrivateFolder.ToLower().Trim() == path.ToLower())
            {
                new PopupInformation(FindResource("m_FolderDesignateDifferentLockation").ToString(),
                    FindResource("m_DatastoreSettings").ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error).ShowDialog();

                txtShareFolder.Text = settings.PathShareFolder;
            }
            else
                settings.PathShareFolder = path;

            // Radio enablement is recomputed from the stored share path after every update, so a
            // rejected path leaves the previous state unchanged.
            if (string.IsNullOrEmpty(settings.PathShareFolder.Trim()))
            {
                rbReportsNo.IsEnabled = rbReportsYes.IsEnabled = rbExportNo.IsEnabled = rbExportYes.IsEnabled = false;
            }
            else
            {
                rbReportsNo.IsEnabled = rbReportsYes.IsEnabled = rbExportNo.IsEnabled = rbExportYes.IsEnabled = (!settings.IsLockLocalUser || !settings.IsSecureRemoteInstall);
            }
        }

        /// <summary>
        /// Returns true only when the user cancels, which tells the caller to stop. In that case
        /// the box is reset to the stored path for whichever folder it edits.
        /// </summary>
        private bool CreateSettingsFolder(TextBox txtBox, string path)
        {
            var dlg = new PopupInformation(FindResource("m_FolderDoesNotExist").ToString(),
                    FindResource("m_DatastoreSettings").ToString(), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            dlg.ShowDialog();

            if (dlg.ClickButton == CLICK_BUTTON_CANCEL)
            {
                // in this case current path wasn't changed

                if (txtBox == txtShareFolder)
                    txtBox.Text = settings.PathShareFolder;
                else
                    txtBox.Text = settings.PathPrivateFolder;

                return true;
            }
            else if (dlg.ClickButton == CLICK_BUTTON_YES)
            {
                // CreateDirectory also creates any missing parent directories; exceptions from an
                // invalid or inaccessible path are not caught here.
                Directory.CreateDirectory(path);
            }

            return false;
        }

        private void SettingsFolderPathNotDefined(TextBox txtBox)
        {
            // The share folder may be cleared only while neither reports nor exports sharing is
            // checked; otherwise a warning is shown and the stored path is restored. When clearing
            // is allowed, the radio buttons are disabled and the stored path is emptied.
            if (txtBox == txtShareFolder)
            {
                if (rbReportsYes.IsChecked == true || rbExportYes.IsChecked == true)
                {
                    new PopupInformation(FindResource("m_CannotClearShareFolder").ToString(),
                        FindResource("m_DatastoreSettings").ToString(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning).ShowDialog();

                    txtShareFolder.Text = settings.PathShareFolder;
                }
                else
                {
                    rbReportsNo.IsEnabled = rbReportsYes.IsEnabled = rbExportNo.IsEnabled = rbExportYes.IsEnabled = false;

                    settings.PathShareFolder = string.Empty;
                }
            }
            else if (txtBox == txtPrivateFolder)
            {
                // The private folder can never be cleared: a warning is shown and the stored path
                // is put back into the box.
                new PopupInformation(FindResource("m_CannotClearPrivateFolder").ToString(),
                    FindResource("m_DatastoreSettings").ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning).ShowDialog();

                txtPrivateFolder.Text = settings.PathPrivateFolder;
            }
        }
    }
}
