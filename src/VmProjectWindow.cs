/*
 * Exposes a read-only summary of the open project: its name, type, dates, version, file paths and
 * the numbers of tags, devices, groups and channels. Update copies these from
 * ApplicationModel.MainProject and ApplicationModel.MainContainer into backing fields. The
 * constructor runs Update once, so it must be called again to reflect later project changes. Each
 * setter calls OnPropertyChanged only when the value differs, so a repeated Update notifies only
 * what changed. ModbusVisibility is instead read from the project on every access and has no
 * notification of its own.
 */
using System;
using MbusOpcServerInterface;
using System.Windows;

namespace MbusOpcServerInterface
{
    public class VmProjectWindow : PropertyChangedBase
    {
        private string projectName;
        private string projectType;
        private string created;
        private string modified;
        private string version;
        private string xmlPath;
        private string csvPath;
        private string modbusPath;
        private int tagCount;
        private int deviceCount;
        private int groupCount;
        private int channelCount;

        /// <summary>
        /// Fills every property at construction, so ApplicationModel.MainProject and MainContainer
        /// must already be set when this view-model is created.
        /// </summary>
        public VmProjectWindow()
        {
            Update();
        }

        public void Update()
        {

            // Values are copied, not linked: a later rename or save in the project shows here only
            // after another Update.
            ProjectName = ApplicationModel.MainProject.Name;
            ProjectType = ApplicationModel.CurrentProjectTypeString;
            Created = ApplicationModel.MainProject.Created;
            Modified = ApplicationModel.MainProject.Modified;
            Version = ApplicationModel.MainProject.Version;
            XmlPath = ApplicationModel.MainProject.ProjectPath;
            CsvPath = ApplicationModel.MainProject.CsvPath;
            ModbusPath = ApplicationModel.MainProject.ModbusPath;

            // Each count is the Count of the list the container returns at the time of the call;
            // the numbers are not kept in step with later additions or removals.
            TagCount = ApplicationModel.MainContainer.GetAllTags().Count;
            DeviceCount = ApplicationModel.MainContainer.GetAllDevices().Count;
            GroupCount = ApplicationModel.MainContainer.GetAllGroups().Count;
            ChannelCount = ApplicationModel.MainContainer.GetAllChannels().Count;

        }

        public string ProjectName
        {
            // Strings compare by value here, so assigning an equal name, or null over null, raises
            // no notification; the same pattern holds for every property below.
            set { if (value != projectName) { projectName = value; OnPropertyChanged("ProjectName"); } }
            get { return projectName; }
        }
        public string ProjectType
        {
            set { if (value != projectType) { projectType = value; OnPropertyChanged("ProjectType"); } }
            get { return projectType; }
        }
        public string Created
        {
            set { if (value != created) { created = value; OnPropertyChanged("Created"); } }
            get { return created; }
        }
        public string Modified
        {
            set { if (value != modified) { modified = value; OnPropertyChanged("Modified"); } }
            get { return modified; }
        }
        public string Version
        {
            set { if (value != version) { version = value; OnPropertyChanged("Version"); } }
            get { return version; }
        }
        public string XmlPath
        {
            set { if (value != xmlPath) { xmlPath = value; OnPropertyChanged("XmlPath"); } }
            get { return xmlPath; }
        }
        public string CsvPath
        {
            set { if (value != csvPath) { csvPath = value; OnPropertyChanged("CsvPath"); } }
            get { return csvPath; }
        }
        public string ModbusPath
        {
            set { if (value != modbusPath) { modbusPath = value; OnPropertyChanged("ModbusPath"); } }
            get { return modbusPath; }
        }
        public int TagCount
        {
            set { if (value != tagCount) { tagCount = value; OnPropertyChanged("TagCount"); } }
            get { return tagCount; }
        }
        public int DeviceCount
        {
            set { if (value != deviceCount) { deviceCount = value; OnPropertyChanged("DeviceCount"); } }
            get { return deviceCount; }
        }
        public int GroupCount
        {
            set { if (value != groupCount) { groupCount = value; OnPropertyChanged("GroupCount"); } }
            get { return groupCount; }
        }
        public int ChannelCount
        {
            set { if (value != channelCount) { channelCount = value; OnPropertyChanged("ChannelCount"); } }
            get { return channelCount; }
        }

        /// <summary>
        /// Shows Modbus fields only for Modbus projects; it is read from the project on each access
        /// and no setter calls OnPropertyChanged for it.
        /// </summary>
        public Visibility ModbusVisibility
        {
            get
            {
                if ((ApplicationModel.MainProject.IsModBus))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

    }

}
