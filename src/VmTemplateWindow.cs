/*
 * Backs a dialog that either imports devices from .tpl template files or saves an existing device
 * as a new template. Init stores the channel, group and device and lists the group subfolders of
 * the templates folder; choosing a group lists its templates, and choosing a template reads its
 * description. In import mode the address text is parsed during IDataErrorInfo validation into
 * NewAddressRanges, which, together with the error dictionary, decides CanImport. Import then
 * loads one device per address or per requested count and can renumber each device's Modbus
 * registers. SaveNewTemplate writes the Init device into the chosen group folder and refuses to
 * overwrite an existing file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using MbusOpcServerInterface;
using MbusOpcServerInterface.CSVParser;
using MbusOpcServerInterface.Interfaces;
using Velnoza.Wpf.Localization;

namespace MbusOpcServerInterface
{
    public class VmTemplateWindow : PropertyChangedBase, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Context from Init: channel and group are passed to LoadDeviceFromTemplate on import, and
        /// device is the one written by SaveNewTemplate.
        /// </summary>
        private ChannelModel channel;
        private GroupModel group;
        private DeviceModel device;

        /// <summary>
        /// Root folder whose subfolders are the template groups; set once by the constructor and
        /// also used to build the save path.
        /// </summary>
        public string PathTemplates
        {
            set { _pathTemplates = value; OnPropertyChanged("PathTemplates"); }
            get { return _pathTemplates; }
        }
        /// <summary>
        /// The setter does not call OnPropertyChanged; ListAllGroups refills this same collection
        /// and notifies afterwards.
        /// </summary>
        public ObservableCollection<DirectoryInfo> Groups
        {
            set { _Groups = value; }
            get { return _Groups; }
        }
        public List<TemplateModel> Templates
        {
            set { _Templates = value; OnPropertyChanged("Templates"); }
            get { return _Templates; }
        }
        /// <summary>
        /// Result of the latest address validation, either primary addresses or secondary addresses
        /// before wildcard padding; Import takes both its item count and each address from this
        /// list.
        /// </summary>
        public List<string> NewAddressRanges
        {
            set { _newAddressRanges = value; OnPropertyChanged("NewAddressRanges"); }
            get { return _newAddressRanges; }
        }
        #region Selected properties
        /// <summary>
        /// First device address or address range.
        /// </summary>
        public string PriAddressText
        {
            set { _PriAddressText = value; OnPropertyChanged("PriAddressText"); }
            get { return _PriAddressText; }
        }
        /// <summary>
        /// Address.
        /// </summary>
        public string SecAddressText
        {
            // Assigning CanImport here only raises its notification; the getter repeats the
            // 8-character check itself.
            set { _SecAddressText = value; CanImport = _SecAddressText.Length >= 8; }
            get { return _SecAddressText; }
        }
        public string DevicePath
        {
            set { _DevicePath = value; OnPropertyChanged("DevicePath"); }
            get { return _DevicePath; }
        }

        public DirectoryInfo SelectedGroup
        {
            set
            {
                // Templates are reloaded for the new group before the template is cleared, and
                // clearing it resets the description and CanImport; CanSave is raised because it
                // depends on a group being chosen.
                _SelectedGroup = value;
                ListAllTemplates(value);
                SelectedTemplate = null;

                OnPropertyChanged("CanImport");
                OnPropertyChanged("CanSave");
            }
            get { return _SelectedGroup; }
        }
        public TemplateModel SelectedTemplate
        {
            set
            {
                _SelectedTemplate = value;
                if (value != null)
                {
                    try
                    {
                        // Parses the whole template into a throwaway device only to read its
                        // description.
                        DeviceModel d = new DeviceModel();
                        string fpath = SelectedTemplate.FilePath;
                        CSVHandler.ParseTemplate(ref d, fpath, 0);
                        TemplateDescription = d.TemplateDescription;
                    }
                    catch (Exception)
                    {
                        // An unreadable template still counts as selected, just with an empty
                        // description.
                        TemplateDescription = "";
                    }
                    // Only raises the CanImport notification; the getter decides the actual value.
                    CanImport = true;
                }
                else
                {
                    TemplateDescription = "";
                    CanImport = false;
                }
            }
            get { return _SelectedTemplate; }
        }
        public string TemplateDescription
        {
            set { _TemplateDescription = value; OnPropertyChanged("TemplateDescription"); }
            get { return _TemplateDescription; }
        }
        public List<TagModel> TemplateTags
        {
            set { _TemplateTags = value; OnPropertyChanged("TemplateTags"); }
            get { return _TemplateTags; }
        }
        public string DeviceName
        {
            // Also raises CanImport, because an empty device name blocks import.
            set { _DeviceName = value; OnPropertyChanged("DeviceName"); OnPropertyChanged("CanImport"); }
            get { return _DeviceName; }
        }
        /// <summary>
        /// Overwritten by address validation with the parsed address count; Import uses it as the
        /// loop count only in secondary mode, where validation limits it to 0 to 100.
        /// </summary>
        public int NumberOfDevices
        {
            set { _NumberOfDevices = value; OnPropertyChanged("NumberOfDevices"); }
            get { return _NumberOfDevices; }
        }
        /// <summary>
        /// When true, which is the default, Import renumbers each new device's Modbus registers
        /// starting from ModbusStart.
        /// </summary>
        public bool ModbusAutoGenerate
        {
            set { _ModbusAutoGenerate = value; OnPropertyChanged("ModbusAutoGenerate"); }
            get { return _ModbusAutoGenerate; }
        }
        /// <summary>
        /// Register number that the lowest register of the first imported device is moved to; the
        /// setter raises no notification.
        /// </summary>
        public int ModbusStart
        {
            set { _ModbusStart = value; }
            get { return _ModbusStart; }
        }
        /// <summary>
        /// Step added to the start register for each further device, and the factor multiplied by
        /// the device index for the last argument of LoadDeviceFromTemplate; defaults to 1.
        /// </summary>
        public int ModbusOffset
        {
            set { _ModbusOffset = value; }
            get { return _ModbusOffset; }
        }
        public bool CanImport
        {
            set { _CanImport = value; OnPropertyChanged("CanImport"); }
            // Computed from current state each time it is read, whatever value was last assigned.
            get
            {
                if (SelectedTemplate == null)
                {
                    return false;
                }
                else if (PrimaryAddress == true)
                {
                    // Primary mode needs at least one parsed address; any recorded validation
                    // error makes Error non-empty and blocks import.
                    return (NewAddressRanges.Count > 0)
                        && SelectedTemplate.Name != ""
                        && DeviceName != ""
                        && Error == "";
                }
                else
                {
                    // Secondary mode checks only the raw text length, not the parsed list, plus
                    // the same template, name and error checks.
                    return SecAddressText.Length >= 8
                        && SelectedTemplate.Name != ""
                        && DeviceName != ""
                        && Error == "";
                }
            }
        }
        #endregion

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
        /// <summary>
        /// Chooses the address parsing rules and how many devices Import creates. SecondaryAddress
        /// is set separately: validation of SecAddressText looks at that flag, while
        /// ParseAddressRange and Import look at this one.
        /// </summary>
        public bool PrimaryAddress
        {
            set { _PrimaryAddress = value; OnPropertyChanged("PrimaryAddress");OnPropertyChanged("CanImport"); }
            get { return _PrimaryAddress; }
        }
        public bool SecondaryAddress
        {
            set { _SecondaryAddress = value; OnPropertyChanged("SecondaryAddress"); OnPropertyChanged("CanImport"); }
            get { return _SecondaryAddress; }
        }
        public bool IsImportMode
        {
            set
            {
                // Both names are raised because IsSaveMode is derived from this flag.
                if (value != isImportMode)
                {
                    isImportMode = value;
                    OnPropertyChanged("IsImportMode");
                    OnPropertyChanged("IsSaveMode");
                }
            }
            get { return isImportMode; }
        }
        public bool IsSaveMode
        {
            get
            {
                return !IsImportMode;
            }
        }
        public bool CanSave
        {
            set { _CanSave = value; OnPropertyChanged("CanSave"); }
            get {
               // Needs a chosen group and a non-empty name; the description may stay empty.
               return SelectedGroup != null && NewTemplateName != "";
            }
        }
        public string NewTemplateName
        {
            set { _NewTemplateName = value; OnPropertyChanged("NewTemplateName"); OnPropertyChanged("CanSave"); }
            get { return _NewTemplateName; }
        }
        public string NewTemplateDesc
        {
            set { _NewTemplateDesc = value; OnPropertyChanged("NewTemplateDesc"); OnPropertyChanged("CanSave"); }
            get { return _NewTemplateDesc; }
        }

        private ObservableCollection<DirectoryInfo> _Groups = new ObservableCollection<DirectoryInfo>();
        private List<TemplateModel> _Templates = new List<TemplateModel>();
        private List<string> _newAddressRanges = new List<string>();
        private string _pathTemplates;
        /// <summary>
        /// The defaults start in primary mode with address "1" and one device.
        /// </summary>
        private string _PriAddressText = "1";
        private string _SecAddressText = "";
        private string _DevicePath = "Channel.Group.Device";
        private string _TemplateDescription = "";
        private string _DeviceName = "";
        private int _NumberOfDevices = 1;
        private DirectoryInfo _SelectedGroup;
        private TemplateModel _SelectedTemplate;
        private List<TagModel> _TemplateTags;
        private bool _ModbusAutoGenerate = true;
        private int _ModbusStart;       // Used in import.
        private int _ModbusOffset = 1;
        private bool _PrimaryAddress = true;
        private bool _CanImport;
        private bool _SecondaryAddress;
        private string _NewTemplateName = "";
        private string _NewTemplateDesc = "";
        private bool isImportMode;
        private bool _CanSave;

        /// <summary>
        /// Properties currently failing validation, keyed by property name with their message; any
        /// entry makes Error non-empty.
        /// </summary>
        Dictionary<string, string> _ErrorCollection = new Dictionary<string, string>();

        public VmTemplateWindow()
        {
            // Resolves the templates folder once; Init must still be called before groups are
            // listed or Import and SaveNewTemplate have their context.
            PathTemplates = FileSystemInterface.GetTemplatesFolder();
        }

        /// <summary>
        /// Initializes the dialog settings.
        /// </summary>
        /// <param name="channel">A Channel model.</param>
        /// <param name="group">A Group model.</param>
        /// <param name="device">A device model.</param>
        /// <param name="importMode">A boolean marking if it is import mode, otherwise it's save mode.</param>
        public void Init(ChannelModel channel, GroupModel group, DeviceModel device, bool importMode)
        {
            this.channel = channel;
            this.group = group;
            this.device = device;
            // Mode is set before listing, and listing clears the group, so every Init starts with
            // no group and no template selected.
            IsImportMode = importMode;
            ListAllGroups();
        }

        /// <summary>
        /// Fill in a list of directories available in template folder.
        /// </summary>
        public void ListAllGroups()
        {
            try
            {
                // Cleared first so a repeated call does not duplicate entries. Any error, such as
                // a missing templates folder, is swallowed and leaves whatever was added so far.
                Groups.Clear();
                DirectoryInfo dii = new DirectoryInfo(PathTemplates);
                foreach (var item in dii.GetDirectories())
                {
                    // Skips the Subversion metadata folder, so it is never offered as a group.
                    if (item.Name != ".svn")
                        Groups.Add(item);
                }
            }
            catch (Exception)
            {
            }
            // Notifies Groups, then resets the selection, which empties Templates through
            // ListAllTemplates(null).
            OnPropertyChanged("Groups");
            SelectedGroup = null;
        }

        /// <summary>
        /// Fill in the template list.
        /// </summary>
        /// <param name="dii">The template group directory.</param>
        private void ListAllTemplates(DirectoryInfo dii)
        {
            // A new list is built and assigned, so the Templates setter raises one notification; a
            // null group yields an empty list.
            List<TemplateModel> templates = new List<TemplateModel>();
            if (dii != null)
            {
                foreach (var item in dii.GetFiles())
                {
                    // The match is case-sensitive, so a file named "X.TPL" is not listed.
                    if (item.Name.EndsWith(".tpl"))
                    {
                        TemplateModel dp = new TemplateModel();
                        // Replace removes every ".tpl" in the name, not only the suffix. Example:
                        // "pump_a.tpl" becomes "pump_a", then "pump__a".
                        string name = item.Name.Replace(".tpl", "");
                        name = name.Replace("_", "__"); // For menu "_" must be "__".
                        dp.Name = name;
                        dp.FilePath = item.FullName;
                        templates.Add(dp);
                    }
                }
            }
            Templates = templates;
        }

        /// <summary>
        /// Show data from template.
        /// </summary>
        public void ShowTemplateData()
        {
            // Any failure, including no template being selected, leaves TemplateTags null.
            try
            {
                string fpath = SelectedTemplate.FilePath;
                DeviceModel d = new DeviceModel();
                CSVHandler.ParseTemplate(ref d, fpath, 0);
                TemplateTags = d.Tags;
            }
            catch (Exception)
            {
                TemplateTags = null;
            }
        }

        public void DeleteTemplate()
        {
            // The list is only rebuilt when a file was actually deleted.
            var res = Dialogs.ShowYesNo(ResourceLanguageHandler.GetValue((int)Resource.DELETE_TEMPLATE) + "\r\n" + SelectedTemplate.FilePath, ResourceLanguageHandler.GetValue((int)Resource.FILE));
            // Only an explicit Yes deletes, and a file that is already gone is left alone.
            if (res == MessageBoxResult.Yes)
            {
                string fpath = SelectedTemplate.FilePath;
                if (File.Exists(fpath))
                {
                    File.Delete(fpath);
                    ListAllTemplates(SelectedGroup);
                }
            }
        }

        /// <summary>
        /// Parse address range string s.
        /// </summary>
        /// <param name="addressSequenceString">The address range string.</param>
        /// <returns>A list of new addresses.</returns>
        private List<string> ParseAddressRange(string addressSequenceString)
        {
            // Example in primary mode: "5,100,10-12,300" gives 5, 100, 10, 11 and 12; 300 is
            // dropped as above 250.
            List<string> res = new List<string>();
            // Example: 5,100,10-12, ...
            string[] parts = addressSequenceString.Split(new char[] { ',' });
            foreach (var item in parts)
            {
                // A single item is added exactly as typed, while range items are rewritten from
                // the integers. An item without '-' is accepted if it is either kind of address in
                // either mode, so "5" passes in secondary mode and "12345678" in primary mode.
                if (item.Contains('-'))
                {
                    string[] Subs = item.Split(new char[] { '-' });
                    int a, b;
                    // A range needs its start below its end, so "12-10" and "7-7" add nothing,
                    // and a primary range its end within 250. Anything after a second '-' is
                    // ignored ("1-3-9" gives 1 to 3).
                    if (int.TryParse(Subs[0], out a) && int.TryParse(Subs[1], out b) && a < b && (!PrimaryAddress || IsPrimaryAddress(Subs[1])))
                        for (int i = a; i <= b; i++)
                        {
                            res.Add(i.ToString());
                        }
                }
                else
                {
                    // Check if number is ok
                    if (IsPrimaryAddress(item) || IsSecondaryAddress(item))
                        res.Add(item);
                }
            }
            // An empty or fully rejected input gives an empty list, which the indexer reports as a
            // bad address.
            return res;
        }

        /// <summary>
        /// Check if the address is inside the limits.
        /// </summary>
        /// <param name="address"></param>
        /// <returns>True if the address is a primary address and fullfll the limitation.</returns>
        private bool IsPrimaryAddress(string address)
        {
            int addr;
            // Allows 0 to 250 inclusive; int.TryParse rejects decimals and text outside the int
            // range.
            return (int.TryParse(address, out addr) && ((addr >= 0) && (addr <= 250)));
        }

        /// <summary>
        /// Check if secondary address is inside the limits.
        /// </summary>
        /// <param name="address"></param>
        /// <returns>True if the address is a secondary address and fullfill the limitation.</returns>
        private bool IsSecondaryAddress(string address)
        {
            // Accepts either exactly eight digits, or eight digits followed by three dot-separated
            // groups of 4, 2 and 2 hex characters; only uppercase A to F match.
            string Pattern = "^\\d{8}$|^\\d{8}\\.[\\dABCDEF]{4}\\.[\\dABCDEF]{2}\\.[\\dABCDEF]{2}$";
            return Regex.Match(address, Pattern).Success;
        }

        /// <summary>
        /// Return an item of devices to be imported.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The item.</returns>
        private string GetNewAddressItemString(int index)
        {
            // The index is clamped to the last item, so in secondary mode a device count larger
            // than the list repeats the last address. An empty list makes the index -1 and throws.
            // A bare 8-digit secondary address gets the wildcard parts; a full one is kept.
            string address = NewAddressRanges[Math.Min(index, NewAddressRanges.Count - 1)];
            // Example in secondary mode: the range "10-12" yields "10", which becomes
            // "00000010.FFFF.FF.FF".
            if (PrimaryAddress || address.Contains('.'))
                return address;
            else
                return address.PadLeft(8, '0') + ".FFFF.FF.FF";
        }

        public void Import()
        {
            // Works on a local copy, so the per-device step does not change the ModbusStart
            // property.
            int startAddress = ModbusStart;
            // Marks the project as changed before any device is loaded.
            ApplicationModel.IsModified = true;
            string filepath = SelectedTemplate.FilePath;
            int loops;

            // Primary mode creates one device per parsed address; secondary mode creates
            // NumberOfDevices devices, reusing the last address once the list runs out.
            if (PrimaryAddress)
                loops = NewAddressRanges.Count;
            else
                loops = NumberOfDevices;

            for (int x = 0; x < loops; x++)
            {
                // Every device gets the same DeviceName, its own address, and x times ModbusOffset
                // as the last argument.
                MbusOpcServerInterface.DeviceModel Device =
                ApplicationModel.MainContainer.LoadDeviceFromTemplate(
                    filepath, channel, group, DeviceName, GetNewAddressItemString(x), (x * ModbusOffset));


                if (ApplicationModel.MainProject.IsModBus)
                {
                    if (ModbusAutoGenerate)
                    {
                        // Finds the lowest register among tags that have one; 65535 is the largest
                        // UInt16 value, so any valid register is at or below it.
                        int MinAbs = 65535;
                        int AddressAbs;

                        foreach (var tag in Device.Tags)
                        {
                            if (tag.ModBusRegister != "")
                            {
                                // Convert.ToUInt16 throws on text that is not a whole number from
                                // 0 to 65535, which ends the import at this device.
                                AddressAbs = Convert.ToUInt16(tag.ModBusRegister);
                                if (AddressAbs <= MinAbs)
                                    MinAbs = AddressAbs;
                            }
                        }
                        // Shifting every register by the same amount keeps their spacing and moves
                        // the lowest one onto startAddress. Example: registers 1000, 1002 and 1010
                        // with ModbusStart 1 give an offset of 999 and new registers 1, 3 and 11;
                        // with ModbusOffset 1 the next device starts at 2.
                        int offset = MinAbs - startAddress;
                        foreach (var tag in Device.Tags)
                        {
                            if (tag.ModBusRegister != "")
                            {
                                tag.ModBusRegister = string.Format("{0}", Convert.ToUInt16(tag.ModBusRegister) - offset);
                            }
                        }
                        // Advances only when auto-generation is on; a device with no registers
                        // still uses up one step.
                        startAddress += ModbusOffset;
                    }
                }
            }
        }


        public void SaveNewTemplate(DirectoryInfo dii)
        {
            try {
                // The description is written onto the Init device before any check, so it changes
                // even when nothing is saved.
                device.TemplateDescription = NewTemplateDesc;
                if (dii != null) {
                    // The path is built from PathTemplates and the folder's name, so the group is
                    // taken as a direct subfolder of the templates folder; NewTemplateName is used
                    // as typed.
                    var fpath = System.IO.Path.Combine(PathTemplates, dii.Name ,NewTemplateName + ".tpl");

                    // An existing file is never overwritten; an error dialog is shown instead.
                    if (!File.Exists(fpath))
                        ProjectHandler.SaveDeviceAsTemplate(device, fpath);
                    else
                        Dialogs.ShowError(ResourceLanguageHandler.GetValue((int)Resource.THE_TEMPLATE) + " " + NewTemplateName + " " + ResourceLanguageHandler.GetValue((int)Resource.ALREADY_EXIST));
                }
                else
                    Dialogs.ShowError(ResourceLanguageHandler.GetValue((int)Resource.NO_GROUP_SELECTED));
                // Runs after the error dialogs too, so a rejected name is cleared. A failed write
                // is reported.
                NewTemplateName = "";
                // Refreshes the list for the folder the template was meant for.
                ListAllTemplates(dii);
            }
            catch (Exception ex)
            {
                // Any exception, including one from writing the template, is shown after the text
                // of resource id 400.
                Dialogs.ShowError(ResourceLanguageHandler.GetValue(400) + " " + ex.Message);
            }
        }

        /// <summary>
        /// Non-empty whenever any property has a recorded error; callers only compare it with "".
        /// </summary>
        public string Error { get { if (_ErrorCollection.Count > 0) return "Fel"; else return ""; } }
        /// <summary>
        /// Called per property name by IDataErrorInfo validation. For the address properties it
        /// also reparses the text and updates NewAddressRanges and NumberOfDevices, so reading it
        /// changes state.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = "";
                switch (columnName)
                {
                    case "PriAddressText":
                        // Parsing happens only in the matching mode; in the other mode the
                        // property gets no error, and any earlier one is removed below.
                        if (PrimaryAddress == true)
                        {
                            NewAddressRanges = ParseAddressRange(PriAddressText);
                            if (NewAddressRanges.Count == 0)
                            {
                                result = "Bad address";
                            }
                            else
                            {
                                // Makes the device count follow the address count; for example
                                // "1-4" gives 4.
                                NumberOfDevices = NewAddressRanges.Count;
                            }
                        }
                        break;
                    case "SecAddressText":
                        // Checks the SecondaryAddress flag, while ParseAddressRange checks
                        // PrimaryAddress to decide whether ranges are capped at 250.
                        if (SecondaryAddress == true)
                        {
                            NewAddressRanges = ParseAddressRange(SecAddressText);
                            if (NewAddressRanges.Count == 0)
                            {
                                result = "Bad address";
                            }
                            else
                            {
                                NumberOfDevices = NewAddressRanges.Count;
                            }
                        }
                        break;
                    case "NumberOfDevices":
                        if (PrimaryAddress == false)
                        {
                            // Only checked in secondary mode, where this count drives Import; 0 to
                            // 100 is allowed.
                            if (NumberOfDevices < 0 || NumberOfDevices > 100)
                            {
                                result = ResourceLanguageHandler.GetValue((int)Resource.INVALID_DEVICE_COUNT);
                            }
                        }
                        break;
                }
                // Keeps one entry per failing property; a later error for the same name keeps the
                // first message.
                if (result == "")
                {
                    if (_ErrorCollection.Keys.Contains(columnName))
                        _ErrorCollection.Remove(columnName);
                }
                else
                {
                    if (!_ErrorCollection.Keys.Contains(columnName))
                        _ErrorCollection.Add(columnName, result);
                }
                // Raised after the dictionary update, so CanImport's check of Error sees this
                // result.
                OnPropertyChanged("CanImport");
                return (result);
            }

        }
    }
}
