/*
 * Builds and restores backup archives (.pbz, which are zip files) holding a project's files and
 * chosen template groups. Backup puts the project files under VelnoZa_Project and each selected
 * template group under VelnoZa_Templates\<group>. Restore relies on the same layout: choosing a
 * backup file validates it, enables only the parts it contains and lists its template groups.
 * Restore then extracts the chosen parts into folders picked by the user. Two view-model lists
 * back the list boxes: the groups on disk (GroupsInTemplatesFolder) and the groups in the archive
 * (GroupsInZip).
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Ionic.Zip;
using MbusOpcServerInterface.Interfaces;
using MbusOpcServerInterface.Model;
using MbusOpcServerInterface.ViewModels;
using Microsoft.Win32;
using Velnoza.Wpf.Localization;
using DataGrid = System.Windows.Controls.DataGrid;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using MessageBox = System.Windows.MessageBox;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Interaction logic for BackupRestoreWindow.xaml
    /// </summary>
    public partial class BackupRestoreWindow : Window
    {
        /// <summary>
        /// Supplies the paths of the project, CSV and Modbus files that the backup archives.
        /// </summary>
        private readonly ProjectModel currentProject;
        private VmBackupRestoreWindow viewModel;

        public BackupRestoreWindow(ProjectModel currentProject)
        {
            this.currentProject = currentProject;

            InitializeComponent();

            // The same instance is kept in viewModel so the handlers can replace its group lists
            // later.
            DataContext = viewModel = new VmBackupRestoreWindow();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           // Each template group is one folder returned by FileSystemInterface, and the list box
           // shows these DirectoryInfo items.
           viewModel.GroupsInTemplatesFolder = new ObservableCollection<DirectoryInfo>(FileSystemInterface.GetTemplateGroups());
            // Clearing the selection means no group is in a backup until the user picks it or
            // ticks select-all.
            GroupListBox.SelectedItems.Clear();
            GroupListBox.SelectedItem = null;
            
        }

        /// <summary>
        /// The whole archive is built in memory first and written only if the save dialog is
        /// confirmed, so cancelling leaves no file behind. Any exception while adding or saving
        /// ends in the generic failure message.
        /// </summary>
        private void ButtonBackup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (ZipFile zip = new ZipFile())
                {
                    if (CheckBoxProjectFiles.IsChecked.Value)
                    {
                        // Project files go flat under VelnoZa_Project. Restore selects by that
                        // folder name, so the two must match.
                        zip.AddFile(currentProject.ProjectPath, "VelnoZa_Project");
                        zip.AddFile(currentProject.CsvPath, "VelnoZa_Project");
                        // The Modbus file is added only for Modbus projects.
                        if (currentProject.IsModBus)
                            zip.AddFile(currentProject.ModbusPath, "VelnoZa_Project");
                    }

                    foreach (object item in GroupListBox.SelectedItems)
                    {
                        DirectoryInfo info = item as DirectoryInfo;
                        if (info == null) continue;

                        FileInfo[] files = info.GetFiles("*.tpl");
                        // A group folder with no .tpl files is left out entirely, so it never
                        // appears as a group in the archive.
                        if (files.Length == 0) continue;

                        // The explicit directory entry matters, because the restore side lists
                        // groups only from directory entries (see the groupsInZip query below).
                        zip.AddDirectoryByName(@"VelnoZa_Templates\" + info.Name);

                        foreach (FileInfo fileInfo in files)
                            zip.AddFile(fileInfo.FullName, @"VelnoZa_Templates\" + info.Name);
                    }

                    var saveFileDialog = new SaveFileDialog
                    {
                        Title = ResourceLanguageHandler.GetValue((int)TextTokens.SelectBackupPath),
                        Filter = @"VelnoZa project backup (*.pbz)|*.pbz",
                        DefaultExt = "pbz"
                    };

                    var result = saveFileDialog.ShowDialog();

                    // ShowDialog returns null or false when the user cancels.
                    if (result != null && result.Value)
                    {
                        var zipName = saveFileDialog.FileName;
                        // This check is case-sensitive, so a name such as "a.PBZ" is saved as
                        // "a.PBZ.pbz".
                        if (!zipName.EndsWith(".pbz"))
                            zipName += ".pbz";

                        zip.Save(zipName);
                        MessageBox.Show(ResourceLanguageHandler.GetValue((int)TextTokens.BackuprestoreSucces) + "\n" + zipName, "Backup/restore", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show(ResourceLanguageHandler.GetValue((int)TextTokens.BackuprestoreFailure));
            }
        }

        /// <summary>
        /// TextPathBackupFile holds the archive chosen and validated by ButtonFindBackupFile_Click.
        /// The project part and the template part each ask for their own target folder, and
        /// cancelling one skips only that part.
        /// </summary>
        private void ButtonRestore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (ZipFile zip = new ZipFile(TextPathBackupFile.Text))
                {
                    var entries = zip.Entries.ToList();

                    if (CheckBoxProjectRestore.IsChecked.Value)
                    {
                        var dialog = new FolderBrowserDialog
                        {
                            Description = ResourceLanguageHandler.GetValue((int)TextTokens.SelectRestorePath),
                            ShowNewFolderButton = true
                        };

                        var result = dialog.ShowDialog();

                        if (System.Windows.Forms.DialogResult.OK == result)
                        {
                            var projectpath = dialog.SelectedPath;
                            // Flattening drops the VelnoZa_Project folder, so the .csv and .xml
                            // files land directly in the chosen folder and overwrite existing
                            // ones.
                            zip.FlattenFoldersOnExtract = true;
                            // Only entries under VelnoZa_Project whose names end in .csv or .xml
                            // are extracted.
                            zip.ExtractSelectedEntries("name = *.csv or name=*.xml", "VelnoZa_Project", projectpath, ExtractExistingFileAction.OverwriteSilently);

                            MessageBox.Show(ResourceLanguageHandler.GetValue((int)TextTokens.FilecopiedToDestinationFolder, new object[] { projectpath }), ResourceLanguageHandler.GetValue((int) TextTokens.BackupAndRestore));
                        }
                    }

                    if (CheckBoxTemplatesRestore.IsChecked.Value)
                    {
                        var dialog2 = new FolderBrowserDialog();
                        dialog2.Description = ResourceLanguageHandler.GetValue((int)TextTokens.SelectTemplateLocation);
                        dialog2.ShowNewFolderButton = true;

                        if (dialog2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            var templatepath = dialog2.SelectedPath;
                            // Flattening means each group's .tpl files land directly in its target
                            // folder, with no VelnoZa_Templates level.
                            zip.FlattenFoldersOnExtract = true;

                            // Only the groups selected in the restore list are extracted, each
                            // into a subfolder named after the group.
                            foreach (ZipEntryData item in GroupListBoxRestore.SelectedItems)
                            {
                                var entry = item.Entry;
                                var targetPath = GetPathInsideFolder(templatepath, item.Name);
                                // A group name that would resolve outside the chosen template
                                // folder is skipped.
                                if (targetPath == null)
                                    continue;
                                zip.ExtractSelectedEntries("name = *.tpl", @"VelnoZa_Templates\" + item.Name, targetPath, ExtractExistingFileAction.OverwriteSilently);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show(ResourceLanguageHandler.GetValue((int)TextTokens.BackuprestoreFailure));
            }
        }

        /// <summary>
        /// Returns the full path of name under baseFolder, or null if that path resolves outside
        /// it. For example, base "C:\T" with "Meters" gives "C:\T\Meters", and with "..\X" it gives
        /// "C:\X", which is not under "C:\T\" and so returns null. A null or empty name yields the
        /// base folder itself.
        /// </summary>
        private static string GetPathInsideFolder(string baseFolder, string name)
        {
            var basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var fullPath = Path.GetFullPath(Path.Combine(basePath + Path.DirectorySeparatorChar, name ?? string.Empty)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // The comparison appends a separator so that a sibling such as "C:\T2" does not pass
            // as inside "C:\T".
            if (string.Equals(fullPath, basePath, StringComparison.OrdinalIgnoreCase) ||
                fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                return fullPath;
            return null;
        }

        /// <summary>
        /// Checks the chosen archive and prepares the restore controls; nothing is extracted here.
        /// </summary>
        private void ButtonFindBackupFile_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = ResourceLanguageHandler.GetValue((int)TextTokens.FindVelnozaBackup),
                Filter = @"VelnoZa project backup (*.pbz)|*.pbz",
                DefaultExt = "pbz"
            };

            var result = openFileDialog.ShowDialog();

            if (result != null && result.Value)
            {
                var zipName = openFileDialog.FileName;
                if (!zipName.EndsWith(".pbz", StringComparison.OrdinalIgnoreCase))
                    zipName += ".pbz";
                // A damaged file or one that is no zip archive is refused like a wrong backup.
                if (!ZipFile.IsZipFile(zipName))
                {
                    MessageBox.Show(ResourceLanguageHandler.GetValue((int)TextTokens.WrongBackupFile), ResourceLanguageHandler.GetValue((int)ExceptionTokens.Invalid), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                using (ZipFile zip = new ZipFile(zipName))
                {
                    var entries = zip.Entries.ToList();

                    // Tests which top-level folders the archive contains; an archive with neither
                    // is refused.
                    var projectinfo = entries.Any(z => (z.FileName.StartsWith("VelnoZa_Project")));
                    var templateninfo = entries.Any(z => (z.FileName.StartsWith("VelnoZa_Templates")));

                    if (!projectinfo && !templateninfo)
                    {
                        MessageBox.Show(ResourceLanguageHandler.GetValue((int)TextTokens.WrongBackupFile), ResourceLanguageHandler.GetValue((int)ExceptionTokens.Invalid), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // The path is stored only after validation passes, so the restore button works
                    // from a checked archive.
                    TextPathBackupFile.Text = zipName;

                    // Each restore checkbox is enabled only if the archive holds that part.
                    CheckBoxProjectRestore.IsEnabled = projectinfo;
                    CheckBoxTemplatesRestore.IsEnabled = templateninfo;

                    // A group name is the directory entry name with the prefix and slashes
                    // removed, so "VelnoZa_Templates/Meters/" becomes "Meters".
                    var groupsInZip =
                        entries.Where(
                            g => (g.IsDirectory) && (g.FileName.StartsWith(@"VelnoZa_Templates"))).Select(g => new ZipEntryData { Name = g.FileName.Replace(@"VelnoZa_Templates", "").Replace("/", "") , Entry = g });
                    GroupListBoxRestore.DisplayMemberPath = "Name";

                    // Replaces the restore list with the groups found in this archive, and clears
                    // any selection left from an earlier file.
                    viewModel.GroupsInZip = new ObservableCollection<ZipEntryData>(groupsInZip);
                    GroupListBoxRestore.SelectedItems.Clear();
                }
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CheckBoxSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            GroupListBox.SelectAll();
        }

        private void CheckBoxSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // Setting SelectedItem to null clears the whole multi-selection.
            GroupListBox.SelectedItem = null;
        }

        private void CheckBoxRestoreAll_Checked(object sender, RoutedEventArgs e)
        {
            GroupListBoxRestore.SelectAll();
        }

        private void CheckBoxRestoreAll_Unchecked(object sender, RoutedEventArgs e)
        {
            GroupListBoxRestore.SelectedItem = null;
        }
    }
}
