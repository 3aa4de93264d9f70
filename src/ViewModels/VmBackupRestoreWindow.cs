/*
 * Two bindable lists for the backup and restore window. Items added to or removed from either
 * collection reach the view through the collection's own events. Assigning a whole new collection
 * goes through a setter that raises PropertyChanged, so the bound view switches to the new
 * instance.
 */
using System.Collections.ObjectModel;
using System.IO;

namespace MbusOpcServerInterface.ViewModels
{
    /// <summary>
    /// The template groups that can be backed up, and those found in the chosen backup.
    /// </summary>
    public class VmBackupRestoreWindow : PropertyChangedBase
    {
        private ObservableCollection<DirectoryInfo> groupsInTemplatesFolder = new ObservableCollection<DirectoryInfo>();
        private ObservableCollection<ZipEntryData> groupsInZip = new ObservableCollection<ZipEntryData>();

        public ObservableCollection<DirectoryInfo> GroupsInTemplatesFolder
        {
            get { return groupsInTemplatesFolder; }
            set
            {
                groupsInTemplatesFolder = value;
                // The string must match the property name exactly, or bindings keep showing the
                // old collection.
                OnPropertyChanged("GroupsInTemplatesFolder");
            }
        }

        public ObservableCollection<ZipEntryData> GroupsInZip
        {
            get { return groupsInZip; }
            set
            {
                groupsInZip = value;
                OnPropertyChanged("GroupsInZip");
            }
        }
    }
}
