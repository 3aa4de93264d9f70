/*
 * Builds a map of Modbus register addresses from every tag that has a Modbus register, so
 * overlapping tags can be seen. Init gives each tag a start register and a length in registers. It
 * then creates one row for each address between the lowest start and the highest end, and claims
 * rows tag by tag. A row claimed twice is flagged as a conflict. Init runs at construction and
 * again whenever ShowAllRegisters changes, and it always ends by calling the registered refresh
 * callback and raising ConflictStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MbusOpcServerInterface
{
    public class VmRegisterHandler : PropertyChangedBase
    {
        /// <summary>
        /// Both lists are rebuilt by each Init: every tag from the main container, and the subset
        /// whose register string is not empty.
        /// </summary>
        List<TagModel> listOfTags;
        List<TagModel> listOfModBusTags;


        /// <summary>
        /// One entry per Modbus tag, holding the start register and length; it drives the claiming
        /// pass over the address rows.
        /// </summary>
        List<ModbusRegisterData> _ListTagRegisters;
        
        
        /// <summary>
        /// Set through RegisterRefreshAction and called in Init's finally block, so it runs even
        /// when Init fails part way.
        /// </summary>
        Action _RefreshAction;

        bool _ShowAllRegisters;
        /// <summary>
        /// The setter rebuilds the list before notifying, so the binding reads the newly filtered
        /// or full list.
        /// </summary>
        public bool ShowAllRegisters
        {
            get
            {
                return _ShowAllRegisters;
            }
            set
            {
                _ShowAllRegisters = value;
                Init();
                OnPropertyChanged("ShowAllRegisters");
            }
        }
        List<ModbusRegisterData> _ListAddressRegisters;
        /// <summary>
        /// Init assigns the backing field directly and raises this notification itself, so the
        /// setter is used only by outside callers.
        /// </summary>
        public List<ModbusRegisterData> ListAddressRegisters
        {
            get
            {
                return _ListAddressRegisters;
            }
            set
            {
                _ListAddressRegisters = value;
                OnPropertyChanged("ListAddressRegisters");
            }
        }

        /// <summary>
        /// A new bitmap is built from a relative image path on every read. The setter ignores its
        /// value, because the image follows ConflictFound, which raises this notification.
        /// </summary>
        public System.Windows.Media.ImageSource StatusImage
        {
            get
            {
                if (_ConflictFound)
                {
                    return new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Images\\CustomDialogStop.png", System.UriKind.Relative));
                }
                else
                {
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("Images\\Check.png", UriKind.Relative));
                }
            }
            set
            {

            }
        }

        bool _ConflictFound;
        /// <summary>
        /// ConflictStatus and StatusImage are both computed from this flag, so its setter raises
        /// their notifications too.
        /// </summary>
        public bool ConflictFound
        {
            get
            {
                return _ConflictFound;
            }
            set
            {
                _ConflictFound = value;
                OnPropertyChanged("ConflictFound");
                OnPropertyChanged("ConflictStatus");
                OnPropertyChanged("StatusImage");
            }
        }

        string _ConflictStatus = string.Empty;
        /// <summary>
        /// The text comes from the localization handler, with one resource when a conflict was
        /// found and another when none was.
        /// </summary>
        public string ConflictStatus
        {
            get
            {
                if (_ConflictFound)
                {
                    return Velnoza.Wpf.Localization.ResourceLanguageHandler.GetValue(2502);
                }
                {
                    return Velnoza.Wpf.Localization.ResourceLanguageHandler.GetValue(2501);
                }
            }
            set
            {
                _ConflictStatus = value;
                OnPropertyChanged("ConflictStatus");
            }
        }


        public VmRegisterHandler()
        {
            Init();
        }
        public void Init()
        {
            try
            {
                listOfTags = ApplicationModel.MainContainer.GetAllTags();

                listOfModBusTags = new List<TagModel>();

                foreach(var tag in listOfTags)
                {
                    if (tag.ModBusRegister != "")
                    {
                        listOfModBusTags.Add(tag);
                    }
                }

                // Convert.ToInt32 throws on a register that is not a number. Init's catch then
                // swallows the exception, the address list from the previous run stays in place,
                // and the finally block still runs.
                _ListTagRegisters = listOfModBusTags.Select(tag => new ModbusRegisterData()
                {
                    TagName = tag.ItemId,
                    Length = GetDataLength(tag),
                    Register = Convert.ToInt32(tag.ModBusRegister),
                    DataType = tag.DataType,
                    Conflict = false,
                    Occupied = false,
                    Tooltip = ""
                }).ToList();

                // Example: tag A at register 100 with length 2, and tag B at 103 with length 4,
                // give min 100 and max 103+3=106, so there are rows 100 to 106. With no Modbus
                // tags, min and max stay 0 and a single row for register 0 is made.
                int minReg = 0;
                int maxReg = 0;
                if (_ListTagRegisters != null && _ListTagRegisters.Count > 0)
                {
                    minReg = _ListTagRegisters.Min(r => r.Register);
                    maxReg = _ListTagRegisters.Max(r => r.Register + (r.Length - 1));
                }
                _ListAddressRegisters = new List<ModbusRegisterData>();
                for (int i = minReg; i <= maxReg; i++)
                {
                    var d = new ModbusRegisterData() { Register = i, TagName = "", Occupied=false };
                    _ListAddressRegisters.Add(d);
                }

                // The flag is reset before claiming, so a conflict from an earlier run does not
                // persist, and the setter refreshes the status text and image.
                ConflictFound = false;

                // Tags claim rows in list order, so the first tag to reach an address owns it and
                // any later one marks a conflict.
                foreach (var mr in _ListTagRegisters)
                {
                    SetModbusRegisterData(mr);
                }

                // The filter runs only after claiming, because SetModbusRegisterData looks rows up
                // in the full, gap-free span.
                if (!_ShowAllRegisters)
                {
                    _ListAddressRegisters = _ListAddressRegisters.FindAll(mrd => mrd.Occupied);
                }

                OnPropertyChanged("ListAddressRegisters");
            }
            catch (Exception ex)
            {

            }
            finally
            {
                if (_RefreshAction != null)
                {
                    _RefreshAction();
                }

                OnPropertyChanged("ConflictStatus");
            }
        }
        public void RegisterRefreshAction(Action refreshAction)
        {
            _RefreshAction = refreshAction;
        }

        /// <summary>
        /// Walks addresses mr.Register through mr.Register+Length-1. Example: A at 100 with length
        /// 2 takes 100 (TagName) and 101 (TagNameEx). B at 101 with length 2 finds 101 taken and
        /// flags it, then takes 102 as TagNameEx, so B has no start row of its own.
        /// </summary>
        private void SetModbusRegisterData(ModbusRegisterData mr)
        {
            for (int i = 0; i < mr.Length; i++)
            {
                // The row exists because the span from min to max covers every tag's full range.
                var listReg = _ListAddressRegisters.Find(r=>r.Register ==mr.Register+i);

                if (listReg.Occupied)
                {
                    ConflictFound = true;
                    // The tooltip lists the row's current owner and then the newcomer. A null
                    // tooltip on a fresh row concatenates as empty. A third overlap appends the
                    // owner again.
                    listReg.Tooltip += listReg.TagName + listReg.TagNameEx + "\r\n";
                    listReg.Tooltip = listReg.Tooltip+ mr.TagName + "\r\n";
                    listReg.Conflict = true;
                    continue;
                }

                listReg.Occupied = true;

                // The start address records the name in TagName and the following addresses record
                // it in TagNameEx, so start rows can be told apart from continuation rows.
                if (i == 0)
                {
                    listReg.TagName = mr.TagName;
                }
                else
                {
                    listReg.TagNameEx = mr.TagName;
                }
            }
        }
        /// <summary>
        /// Returns the number of registers a tag takes, chosen by its DataType code and for some
        /// codes also by its TagType; any code not listed gets 1.
        /// </summary>
        private int GetDataLength(TagModel tag)
        {
            int length = 1;
            switch (tag.DataType)
            {
                case "2":
                    length = 1;
                    break;
                case "3":
                    if (tag.TagType == "48")
                    {
                        length = 4;
                    }
                    else
                    {
                        length = 2;
                    }
                    break;
                case "4":
                    length = 2;
                    break;
                case "5":
                    length = 4;
                    break;
                case "8":
                    // An empty length string gives 1. Otherwise the length is halved and rounded
                    // up: "5" gives DivRem 2 with remainder 1, so 3, and "4" gives 2. long.Parse
                    // throws on text that is not a number, and Init's catch swallows it.
                    if (tag.ModBusRegisterLength == "")
                    {
                        length = 1;
                    }
                    else
                    {
                        long rest;
                        var div = Math.DivRem(long.Parse(tag.ModBusRegisterLength), 2, out rest);
                        if (rest > 0)
                        {
                            div++;
                        }
                        length = (int)div;
                    }
                    break;
                case "18":
                    length = 1;
                    break;
                case "19":
                    if (tag.TagType == "48")
                    {
                        length = 4;
                    }
                    else
                    {
                        length = 2;
                    }
                    break;
                case "20":
                    length = 4;
                    break;
                case "21":
                    length = 4;
                    break;
            }
            return length;
        }
    }
    /// <summary>
    /// Used in two roles: as a per-tag entry (Register as start, Length, DataType) and as a
    /// per-address row (Occupied, Conflict, TagName, TagNameEx, Tooltip).
    /// </summary>
    public class ModbusRegisterData
    {
        public int Register { get; set; }
        public int Length { get; set; }

        public string TagName { get; set; }
        public string TagNameEx { get; set; }

        public string DataType { get; set; }
        public string Tooltip { get; set; }
        public bool Occupied { get; set; }

        public bool Conflict { get; set; }
    }
}
