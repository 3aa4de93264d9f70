/*
 * Holds the enable flags for the tag property window's inputs and a fixed list of bit labels. Each
 * flag is a plain field behind a property whose setter raises PropertyChanged on every assignment,
 * even when the value does not change. This class assigns no flag itself. Every flag, like the
 * CanEdit inherited from VmPropWin, starts false and stays false until other code sets it. The
 * bound inputs therefore follow whatever that code decides for the chosen tag and data type.
 */
using System.Collections;
using System.Linq;

namespace MbusOpcServerInterface.ViewModels
{
    /// <summary>
    /// View model of the tag properties window: which of its inputs the chosen tag type and data
    /// type use, and the bit list of the bit combo boxes, whose index is stored in Option2.
    /// </summary>
    public class VmTagPropWin : VmPropWin
    {
        /// <summary>
        /// All twelve flags default to false, so every dependent input reads as not enabled until
        /// assigned.
        /// </summary>
        private bool bcdCheckboxEnabled;
        private bool bitsComboBoxManEnabled;
        private bool decimalsTextBoxEnabled;
        private bool groupManufacturerSpecEnabled;
        private bool isDataRecordEnabled;
        private bool isTagBitsEnabled;
        private bool maxCharsBoxEnabled;
        private bool nrOfBytesTextBoxEnabled;
        private bool precedingZeroBcdEnabled;
        private bool scaleEnabled;
        private bool showVibcodeEnabled;
        private bool unsignedStringRealEnabled;

        /// <summary>
        /// "Bit 1" to "Bit 8".
        /// </summary>
        public IEnumerable Bits { get; } = Enumerable.Range(1, 8).Select(b => "Bit " + b).ToList();

        /// <summary>
        /// The setters below share one pattern: store, then notify with a literal name. A renamed
        /// property whose string is not changed with it silently stops refreshing its control.
        /// </summary>
        public bool BcdCheckboxEnabled
        {
            get { return bcdCheckboxEnabled; }
            set { bcdCheckboxEnabled = value; OnPropertyChanged("BcdCheckboxEnabled"); }
        }
        public bool BitsComboBoxManEnabled
        {
            get { return bitsComboBoxManEnabled; }
            set { bitsComboBoxManEnabled = value; OnPropertyChanged("BitsComboBoxManEnabled"); }
        }
        public bool DecimalsTextBoxEnabled
        {
            get { return decimalsTextBoxEnabled; }
            set { decimalsTextBoxEnabled = value; OnPropertyChanged("DecimalsTextBoxEnabled"); }
        }
        public bool GroupManufacturerSpecEnabled
        {
            get { return groupManufacturerSpecEnabled; }
            set { groupManufacturerSpecEnabled = value; OnPropertyChanged("GroupManufacturerSpecEnabled"); }
        }
        public bool IsDataRecordEnabled
        {
            get { return isDataRecordEnabled; }
            set { isDataRecordEnabled = value; OnPropertyChanged("IsDataRecordEnabled"); }
        }
        /// <summary>
        /// Bits counts from zero while its labels count from one. Index 0 is "Bit 1" and index 7 is
        /// "Bit 8", so an Option2 value of 3 shows "Bit 4".
        /// </summary>
        public bool IsTagBitsEnabled
        {
            get { return isTagBitsEnabled; }
            set { isTagBitsEnabled = value; OnPropertyChanged("IsTagBitsEnabled"); }
        }
        public bool MaxCharsBoxEnabled
        {
            get { return maxCharsBoxEnabled; }
            set { maxCharsBoxEnabled = value; OnPropertyChanged("MaxCharsBoxEnabled"); }
        }
        public bool NrOfBytesTextBoxEnabled
        {
            get { return nrOfBytesTextBoxEnabled; }
            set { nrOfBytesTextBoxEnabled = value; OnPropertyChanged("NrOfBytesTextBoxEnabled"); }
        }
        public bool PrecedingZeroBcdEnabled
        {
            get { return precedingZeroBcdEnabled; }
            set { precedingZeroBcdEnabled = value; OnPropertyChanged("PrecedingZeroBcdEnabled"); }
        }
        public bool ScaleEnabled
        {
            get { return scaleEnabled; }
            set { scaleEnabled = value; OnPropertyChanged("ScaleEnabled"); }
        }
        public bool ShowVibcodeEnabled
        {
            get { return showVibcodeEnabled; }
            set { showVibcodeEnabled = value; OnPropertyChanged("ShowVibcodeEnabled"); }
        }
        public bool UnsignedStringRealEnabled
        {
            get { return unsignedStringRealEnabled; }
            set { unsignedStringRealEnabled = value; OnPropertyChanged("UnsignedStringRealEnabled"); }
        }
    }
}
