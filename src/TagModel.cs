/*
 * Holds one tag's CSV settings as strings and the live monitor values, which raise change
 * notifications. From these it derives the display name, write permission, OPC item id and data
 * type description. Static lists give the data and tag types each project type may use; the Modbus
 * and M-Bus ASCII lists are cut from the M-Bus ones. Clone copies settings only. Every nested
 * comparer sorts through CompareText, so numeric columns order by value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MbusOpcServerInterface.Model;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// A tag of a device, one OPC item. Its settings are the strings of the CSV tag row and start
    /// empty. Value, TimeStamp, Quality, QualityToolTip and Status are written by the monitor.
    /// </summary>
    public class TagModel : PropertyChangedBase, ICloneable, ICopyPasteDraggable, ICsvString
    {
        #region members
        /// <summary>
        /// _opacity starts at 1 and the other backing fields start as empty strings rather than
        /// null.
        /// </summary>
        private double _opacity = 1;
        private string _value = "";
        private string _timeStamp = "";
        private string _quality = "";
        private string _qualityToolTip = "";
        private string _status = "";
        #endregion

        #region Properties
        public string ObjectTag { get; set; } = "[Tag]";
        public string ChannelName { get; set; } = "";
        public string GroupName { get; set; } = "";
        public string DeviceName { get; set; } = "";
        public string TagName { get; set; } = "";
        public string Description { get; set; } = "";
        public string DataRecord { get; set; } = "";
        public string TagType { get; set; } = "";
        public string DataType { get; set; } = "";
        /// <summary>
        /// "1" read, "2" write, "3" read and write.
        /// </summary>
        public string AccessRights { get; set; } = "";
        public string Option1 { get; set; } = "";
        public string Option2 { get; set; } = "";
        public string Option3 { get; set; } = "";
        public string PolynomOffset { get; set; } = "";
        public string PolynomRatio { get; set; } = "";
        public string ScriptFormula { get; set; } = "";
        public string RawZeroScale { get; set; } = "";
        public string RawFullScale { get; set; } = "";
        public string EngZeroScale { get; set; } = "";
        public string EngFullScale { get; set; } = "";
        public string DecimalsIfBSTR { get; set; } = "";
        public string ExpectedDataType { get; set; } = "";
        public string CiDibVib { get; set; } = "";
        public string ModBusRegister { get; set; } = "";
        public string ModBusRegisterLength { get; set; } = "";
        public string[] RawCsvData { get; set; }

        /// <summary>
        /// Statistic and channel tags of the driver, which exist only while the program runs.
        /// </summary>
        public bool IsStatisticTag { get; set; }
        public bool IsFirstRead { get; set; }
        public int ListIndex { get; set; }

        public string DisplayName
        {
            get { return TagName; }
        }

        /// <summary>
        /// Only the exact strings "2" and "3" count. "1", an empty value or a padded " 2" all give
        /// false.
        /// </summary>
        public bool CanWrite
        {
            get { return AccessRights == "2" || AccessRights == "3"; }
        }

        /// <summary>
        /// The OPC item id: "Channel.Group_Device.Tag", or "Channel.Device.Tag" without a group,
        /// the form CSVWriter.WriteToModBusCSV writes.
        /// </summary>
        public string ItemId
        {
            // For example, channel "C1", group "G", device "D" and tag "T" give "C1.G_D.T". With
            // an empty group the result is "C1.D.T", because both the group and its underscore are
            // left out.
            get { return ChannelName + "." + GroupName + (GroupName == "" ? "" : "_") + DeviceName + "." + TagName; }
        }

        /// <summary>
        /// The description of the data type number from the data type lists, or the number itself
        /// when no list holds it.
        /// </summary>
        public string ViewDataType
        {
            get
            {
                // The Modbus and M-Bus ASCII lists hold the same objects as the M-Bus list, so a
                // match is always found in the M-Bus part first. The match is an exact text
                // compare with Number.ToString(). "5" gives "Double", while "05", " 5" or "99"
                // match nothing and are returned unchanged.
                DataType type = ListDataTypesMbus.Concat(ListDataTypesModbus).Concat(ListDataTypesMbusAscii)
                    .FirstOrDefault(d => d.Number.ToString() == DataType);
                return type != null ? type.Description : DataType;
            }
        }

        public double Opacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;
                OnPropertyChanged("Opacity");
            }
        }

        /// <summary>
        /// Each monitor setter calls OnPropertyChanged even when the value is unchanged. It passes
        /// the property name as a literal string, so renaming a property means renaming that string
        /// too.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        public string TimeStamp
        {
            get { return _timeStamp; }
            set
            {
                _timeStamp = value;
                OnPropertyChanged("TimeStamp");
            }
        }

        public string Quality
        {
            get { return _quality; }
            set
            {
                _quality = value;
                OnPropertyChanged("Quality");
            }
        }

        public string QualityToolTip
        {
            get { return _qualityToolTip; }
            set
            {
                _qualityToolTip = value;
                OnPropertyChanged("QualityToolTip");
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
        #endregion

        #region Type lists
        /// <summary>
        /// Data type numbers are COM VARTYPE codes. Index 6 of the M-Bus list is the boolean that
        /// the status bits use, and a new tag starts on index 1.
        /// </summary>
        public static List<DataType> ListDataTypesMbus { get; } = new List<DataType>
        {
            new DataType { Number = 8, Description = "String" },
            new DataType { Number = 5, Description = "Double" },
            new DataType { Number = 4, Description = "Float" },
            new DataType { Number = 2, Description = "Short" },
            new DataType { Number = 3, Description = "Long" },
            new DataType { Number = 20, Description = "Long long" },
            new DataType { Number = 11, Description = "Boolean" },
            new DataType { Number = 18, Description = "Word" },
            new DataType { Number = 19, Description = "Double word" },
            new DataType { Number = 21, Description = "Quad word" },
        };

        /// <summary>
        /// This is every M-Bus type except Boolean (11), in the same order. Static initializers run
        /// top to bottom, so this line must stay below ListDataTypesMbus, which it reads; above it,
        /// the list would still be null.
        /// </summary>
        public static List<DataType> ListDataTypesModbus { get; } = ListDataTypesMbus.Where(d => d.Number != 11).ToList();

        /// <summary>
        /// Take(7) keeps indexes 0 to 6, String through Boolean, so Word, Double word and Quad word
        /// are left out. Like the Modbus list, this line depends on staying below
        /// ListDataTypesMbus.
        /// </summary>
        public static List<DataType> ListDataTypesMbusAscii { get; } = ListDataTypesMbus.Take(7).ToList();

        public static List<TagType> ListTagTypesMbus { get; } = new List<TagType>
        {
            new TagType { Number = TagTypeNumber.Value, Description = "Value" },
            new TagType { Number = TagTypeNumber.Status, Description = "Status" },
            new TagType { Number = TagTypeNumber.Record, Description = "Record" },
            new TagType { Number = TagTypeNumber.Vib, Description = "VIB" },
            new TagType { Number = TagTypeNumber.ManufacturerSpecific, Description = "Manufacturer specific" },
            new TagType { Number = TagTypeNumber.ValueSplit, Description = "Value split" },
            new TagType { Number = TagTypeNumber.ValueSplitHigh, Description = "Value split high" },
            new TagType { Number = TagTypeNumber.ValueSplitLow, Description = "Value split low" },
        };

        /// <summary>
        /// This drops VIB and Manufacturer specific, leaving six tag types in M-Bus order. It must
        /// stay below ListTagTypesMbus.
        /// </summary>
        public static List<TagType> ListTagTypesModbus { get; } = ListTagTypesMbus
            .Where(t => t.Number != TagTypeNumber.Vib && t.Number != TagTypeNumber.ManufacturerSpecific).ToList();

        /// <summary>
        /// Take(3) keeps the first three M-Bus tag types: Value, Status and Record.
        /// </summary>
        public static List<TagType> ListTagTypesMbusAscii { get; } = ListTagTypesMbus.Take(3).ToList();

        /// <summary>
        /// The data field codings a written value is sent with, by name. Raw data (16) is sent
        /// without a CI field.
        /// </summary>
        public static Dictionary<string, int> PossibleExpectedTypes { get; } = new Dictionary<string, int>
        {
            { "No data", 0 },
            { "8 bit integer", 1 },
            { "16 bit integer", 2 },
            { "24 bit integer", 3 },
            { "32 bit integer", 4 },
            { "32 bit real", 5 },
            { "48 bit integer", 6 },
            { "64 bit integer", 7 },
            { "2 digit BCD", 9 },
            { "4 digit BCD", 10 },
            { "6 digit BCD", 11 },
            { "8 digit BCD", 12 },
            { "12 digit BCD", 14 },
            { "Raw data", 16 },
        };
        #endregion

        #region Methods
        /// <summary>
        /// This clears the polynomial and the raw and engineering range fields. ScriptFormula,
        /// DecimalsIfBSTR and the type settings stay as they are.
        /// </summary>
        public void ResetScaling()
        {
            PolynomOffset = "";
            PolynomRatio = "";
            RawZeroScale = "";
            RawFullScale = "";
            EngZeroScale = "";
            EngFullScale = "";
        }

        /// <summary>
        /// The item id, which tells tags of the same name apart in the search results.
        /// </summary>
        public override string ToString()
        {
            return ItemId;
        }

        /// <summary>
        /// A new tag with every setting copied; the monitor values and the view state start anew.
        /// </summary>
        public object Clone()
        {
            // RawCsvData, IsFirstRead and ListIndex are not copied either, so the clone starts
            // with null, false and 0 for them.
            return new TagModel()
            {
                ObjectTag = ObjectTag,
                ChannelName = ChannelName,
                GroupName = GroupName,
                DeviceName = DeviceName,
                TagName = TagName,
                Description = Description,
                DataRecord = DataRecord,
                TagType = TagType,
                DataType = DataType,
                AccessRights = AccessRights,
                Option1 = Option1,
                Option2 = Option2,
                Option3 = Option3,
                PolynomOffset = PolynomOffset,
                PolynomRatio = PolynomRatio,
                ScriptFormula = ScriptFormula,
                RawZeroScale = RawZeroScale,
                RawFullScale = RawFullScale,
                EngZeroScale = EngZeroScale,
                EngFullScale = EngFullScale,
                DecimalsIfBSTR = DecimalsIfBSTR,
                ExpectedDataType = ExpectedDataType,
                CiDibVib = CiDibVib,
                ModBusRegister = ModBusRegister,
                ModBusRegisterLength = ModBusRegisterLength,
                IsStatisticTag = IsStatisticTag,
            };
        }

        /// <summary>
        /// Numbers come before other texts and compare by value, so "9" sorts before "10"; other
        /// texts compare as strings.
        /// </summary>
        private static int CompareText(string x, string y)
        {
            double a, b;
            // Parsing in the invariant culture fixes the decimal point to ".", so "2.5" is a
            // number on any machine while "2,5" is text. NumberStyles.Float also accepts
            // exponents, so "1e3" reads as 1000, but it rejects thousands separators, so "1,000"
            // is text.
            bool xIsNumber = double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out a);
            bool yIsNumber = double.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out b);
            // When both are numbers, "9" against "10" becomes 9.CompareTo(10), which is -1, so the
            // texts are ordered by value rather than by their first character.
            if (xIsNumber && yIsNumber)
                return a.CompareTo(b);
            // When exactly one side is a number, that side sorts first: "5" against "abc" returns
            // -1, and "abc" against "5" returns 1.
            if (xIsNumber != yIsNumber)
                return xIsNumber ? -1 : 1;
            // This covers the case where neither side parses, including empty text. The current
            // culture decides the order, so it can differ between language settings.
            return string.Compare(x, y, StringComparison.CurrentCulture);
        }

        /// <summary>
        /// Each comparer reads one text column from both tags and hands it to CompareText. Neither
        /// tag may be null, because the column is read without a check.
        /// </summary>
        public class NameComparer : Comparer<TagModel>
        {
            public override int Compare(TagModel x, TagModel y)
            {
                return CompareText(x.TagName, y.TagName);
            }
        }

        public class DatarecordComparer : Comparer<TagModel>
        {
            public override int Compare(TagModel x, TagModel y)
            {
                return CompareText(x.DataRecord, y.DataRecord);
            }
        }

        public class TagTypeComparer : Comparer<TagModel>
        {
            public override int Compare(TagModel x, TagModel y)
            {
                return CompareText(x.TagType, y.TagType);
            }
        }

        public class DataTypeComparer : Comparer<TagModel>
        {
            public override int Compare(TagModel x, TagModel y)
            {
                return CompareText(x.DataType, y.DataType);
            }
        }

        public class DescriptionComparer : Comparer<TagModel>
        {
            public override int Compare(TagModel x, TagModel y)
            {
                return CompareText(x.Description, y.Description);
            }
        }

        /// <summary>
        /// Registers compare by value, so "99" sorts before "100". A tag with an empty register is
        /// text and sorts after every tag with a numeric register.
        /// </summary>
        public class RegisterComparer : Comparer<TagModel>
        {
            public override int Compare(TagModel x, TagModel y)
            {
                return CompareText(x.ModBusRegister, y.ModBusRegister);
            }
        }
        #endregion
    }
}
