using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using MbusOpcServerInterface.Helpers;
using MbusOpcServerInterface.ViewModels;
using MbusOpcServerInterface.Wpf.Controls;
using OpcLabs.EasyOpc.DataAccess;

using Velnoza.Wpf.Localization;
namespace MbusOpcServerInterface
{
	/// <summary>
	/// Interaction logic for TagPropWin.xaml
	/// </summary>
	public partial class TagPropWin : ObservableWindow
	{

		public List<TagType> TagTypes { get; set; }
		public List<DataType> DataTypes { get; set; }
		private VmTagPropWin viewModel;

		#region Properties

		private TagModel tag;
		private bool isNew;
		string helpid = "hm_ui_tag_properties";
		private TagType selectedTagType;
		private DataType selectedDataType;

		#endregion

		/// <summary>
		/// Creates the dialog for a new tag under the given channel, group and device. The first
		/// successful apply registers an undo entry and closes the window.
		/// </summary>
		public TagPropWin(string channelName, string groupName, string deviceName)
		{
			// Setup the ViewModel, a tag can always be added so editing is always enabled
			viewModel = new VmTagPropWin()
			{
				CanEdit = true,
				BcdCheckboxEnabled = (!ApplicationModel.MainProject.IsModBus)
			};

			// Set the DataContext to the ViewModel
			DataContext = viewModel;

			InitializeComponent();

			tag = new TagModel();
			tag.ChannelName = channelName;
			tag.GroupName = groupName;
			tag.DeviceName = deviceName;
			TextBoxDeviceName.Text = deviceName;
			TextBoxChannelName.Text = channelName;
			TextBoxGroupName.Text = groupName;
			TextBoxTagName.Text = tag.GetNextFreeName(CsvHelper.MakeProperName(ResourceLanguageHandler.GetValue(821)));
			Title = ResourceLanguageHandler.GetValue(821);
			ApplyAddButton.Content = ResourceLanguageHandler.GetValue(500);
			isNew = true;
			// For a new tag only the add button is shown, and it is the default button, so Enter
			// adds the tag.
			OkButton.Visibility = Visibility.Hidden;
			ApplyAddButton.IsDefault = true;
			ReadRadioButton.IsChecked = true; 

			// MBusAscii projects only allow read access, so both write options are disabled.
			if (ApplicationModel.MainProject.IsMBusAscii)
			{
				WriteRadioButton.IsEnabled = false;
				ReadWriteRadioButton.IsEnabled = false;
			}
			initTypes();

		}

		/// <summary>
		/// Opens the dialog for an existing tag; canEdit drives the bound IsEnabled of the edit
		/// controls and the apply buttons.
		/// </summary>
		public TagPropWin(TagModel tag, bool canEdit)
		{
			// Setup the ViewModel, pass if edit is enabled
			viewModel = new VmTagPropWin()
			{
				CanEdit = canEdit,
				BcdCheckboxEnabled = (!ApplicationModel.MainProject.IsModBus)
			};

			InitializeComponent();

			if (ApplicationModel.MainProject.IsMBusAscii)
			{
				WriteRadioButton.IsEnabled = false;
				ReadWriteRadioButton.IsEnabled = false;
			}

			// initTypes must run before InitFormForExistingTag, which looks the stored numbers up
			// in TagTypes and DataTypes.
			initTypes();

			// Set the DataContext to the ViewModel
			DataContext = viewModel;

			// And setup the form with the selected tag
			InitFormForExistingTag(tag);

			TextBoxTagName.Focus();
		}

		/// <summary>
		/// Initialises or reinitialises the TagPropWin for an existing tag
		/// </summary>
		/// <param name="tag"></param>
		private void InitFormForExistingTag(TagModel tag)
		{
			// Also called by MoveSelectedTag when stepping through the list, so every field is
			// overwritten from the given tag and any edits not yet applied are replaced.
			this.tag = tag;
			TextBoxChannelName.Text = tag.ChannelName;
			TextBoxGroupName.Text = tag.GroupName;
			TextBoxDeviceName.Text = tag.DeviceName;
			TextBoxTagName.Text = tag.TagName;
			Title = tag.TagName;
			
			// Reset the combos first so values from a previously shown tag do not survive when the
			// stored options below don't set them. Setting an index raises the selection handlers,
			// which refresh selectedTagType, selectedDataType and the enabled states.
			TagTypeBox.SelectedIndex = 0;
			DataTypeBox.SelectedIndex = 0;
			BitBox.SelectedIndex = 0;
			BitsComboBoxMan.SelectedIndex = 0;

			TextBoxDescriptionName.Text = tag.Description;
			TextBoxDataRecord.Text = tag.DataRecord;
			if (ApplicationModel.MainProject.IsModBus) 
			{
				TextBoxModbusReg.Text = tag.ModBusRegister;
				MaxCharsBox.Text = tag.ModBusRegisterLength;
			}

			int tagType;
			int dataType;

			// TagType
			try
			{
				if (int.TryParse(tag.TagType, out tagType))
				{
					// First throws when the number is missing from the current project's list; the
					// catch below then reports that the type is not allowed for this protocol.
					this.selectedTagType = TagTypes.Where(t => (int)t.Number == tagType).First();
					// if not found, no index selected
					// ATTENTION: TagTypes may be modbus, Mbus or MbusAscii !!!

					if (TagTypeBox.Items.Contains(this.selectedTagType))
							TagTypeBox.SelectedIndex = TagTypeBox.Items.IndexOf(this.selectedTagType);
				}
			}
			catch 
			{
				// parsing errors for an invalid tag type selected, here
				if (ApplicationModel.MainProject.IsModBus)
					Dialogs.ShowError("The TagType is not allowed in ModBus."); 
				else if (ApplicationModel.MainProject.IsMBusAscii)
					Dialogs.ShowError("The TagType is not allowed in MBusAscii."); 
				else
					Dialogs.ShowError("The TagType is not allowed."); 
			}
			
			// DataType
			if (int.TryParse(tag.DataType, out dataType))
			{
				selectedDataType = DataTypes.Where(d => d.Number == dataType).FirstOrDefault();
				DataTypeBox.SelectedIndex = DataTypeBox.Items.IndexOf(selectedDataType);
				
			}
			// Option1 and Option2 mean different things depending on tag type and data type; this
			// mapping must stay in line with the one in ApplyChanges.
			try
			{
				//ManufacturerspecificGeneral
				if (tag.TagType == "9") //ManufacturerSpecific
				{
					OffsetTextBox.Text = tag.Option1;
				}
				if (tag.DataType == "8" && tag.TagType == "9")
					NrOfBytesTextBox.Text = tag.Option2;
				else if (tag.DataType == "11" && tag.TagType == "9")
				{
					BitsComboBoxMan.SelectedIndex = int.Parse(tag.Option2);
				}
				else if ((tag.DataType == "11" && tag.TagType == "22") || (tag.DataType == "11" && tag.TagType == "1"))  //Value/Status -> Bits-ComboBox für 21-28 bits
				{
					BitBox.SelectedIndex = int.Parse(tag.Option2);
				}

				DecimalsTextBox.Text = tag.DecimalsIfBSTR;
			}
			catch { }
			// Option3 is a bit set: 0x01 unsigned integer in string/real, 0x02 preceding zeros,
			// 0x04 show VIB code, 0x08 BCD, 0x20 reset (restored in SetWriteProperties). Example:
			// "41" = 0x20|0x08|0x01 checks Reset, BCD and Unsigned.
			int p3;
			UnsignedintstrinCheckbox.IsChecked = PrecedingZcheckBox.IsChecked = ShowVibcodeCheckBox.IsChecked = BcdCheckbox.IsChecked = false;
			if (int.TryParse(tag.Option3, out p3))
			{
				if ((p3 & 0x01) == 0x01)
					UnsignedintstrinCheckbox.IsChecked = true;
				if ((p3 & 0x02) == 0x02)
					PrecedingZcheckBox.IsChecked = true;
				if ((p3 & 0x04) == 0x04)
					ShowVibcodeCheckBox.IsChecked = true;
				if ((p3 & 0x08) == 0x08)
					BcdCheckbox.IsChecked = true;
			}

			int accessRights;
			// Any number other than 1 or 2 selects Read/Write; a non-numeric value keeps the
			// current radio selection.
			if (int.TryParse(tag.AccessRights, out accessRights))
			{
				if (accessRights == 1)
					ReadRadioButton.IsChecked = true;
				else if (accessRights == 2)
					WriteRadioButton.IsChecked = true;
				else //3
					ReadWriteRadioButton.IsChecked = true;
			}

			SetWriteProperties();
			
		}

		/// <summary>
		/// Updates the ViewModel's EnabledStatus properties to reflect the current values to enable or disable
		/// the correct input elements
		/// </summary>
		private void UpdateEnabledStatus()
		{
			// Called after every tag type or data type change; the controls' IsEnabled properties
			// are bound to these view model flags.
			viewModel.IsDataRecordEnabled = this.GetDataRecordEnabled();
			viewModel.IsTagBitsEnabled = this.GetTagBitsEnabled();
			viewModel.MaxCharsBoxEnabled = this.GetMaxCharsBoxEnabled();

			viewModel.GroupManufacturerSpecEnabled = this.GetGroupManufacturerSpecEnabled();
			viewModel.NrOfBytesTextBoxEnabled = this.GetNrOfBytesTextBoxEnabled();
			viewModel.BitsComboBoxManEnabled = this.GetBitsComboBoxManEnabled();
			viewModel.DecimalsTextBoxEnabled = this.GetDecimalsTextBoxEnabled();
			viewModel.PrecedingZeroBcdEnabled = this.GetPrecedingZeroBcdEnabled();
			viewModel.ShowVibcodeEnabled = this.GetShowVibcodeEnabled();
			viewModel.BcdCheckboxEnabled = this.GetBcdCheckboxEnabled();
			viewModel.UnsignedStringRealEnabled = this.GetUnsignedStringRealEnabled();

			viewModel.ScaleEnabled = this.GetScaleEnabled();
		}

		/// <summary>
		/// Gets a bool value that indicates if the group DataRecord should be enabled
		/// </summary>
		private bool GetDataRecordEnabled()
		{
			if (this.selectedTagType == null)
				return false;

			// The data record applies to tag type numbers up to 9 and to the three split value
			// types.
			if (
				((int)this.selectedTagType.Number <= 9) ||
				this.selectedTagType.Number == TagTypeNumber.ValueSplit ||
				this.selectedTagType.Number == TagTypeNumber.ValueSplitHigh ||
				this.selectedTagType.Number == TagTypeNumber.ValueSplitLow)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets a bool value that indicates if the tag bits control should be enabled
		/// </summary>
		private bool GetTagBitsEnabled()
		{
			if (this.selectedDataType == null || this.selectedTagType == null || ApplicationModel.MainProject.IsModBus)
				return false;


			if (this.selectedDataType.Number != 11)
				return false;

			// Matched on the description text rather than the number, so changing a TagType
			// description changes which tags get the bits combo.
			if (this.selectedTagType.Description.ToLower() == "value" ||
				this.selectedTagType.Description.ToLower() == "status")
			{
				return true;
			}


			return false;
		}

		/// <summary>
		/// Gets a bool value that indicates if the manufacturer spec group should be enabled
		/// </summary>
		private bool GetGroupManufacturerSpecEnabled()
		{
			if (this.selectedTagType == null)
				return false;

			if ((this.selectedTagType.Description.ToLower() == "manufacturer specific"))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets a bool value that indicates if the NrOfBytes textbox should be enabled
		/// </summary>
		private bool GetNrOfBytesTextBoxEnabled()
		{
			if (this.selectedTagType == null || this.selectedDataType == null)
				return false;

			if (ApplicationModel.MainProject.IsModBus)
				return false;

			if (this.selectedTagType.Description.ToLower() == "manufacturer specific" &&
				 this.selectedDataType.Number == 8)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets a bool value that indicates if the BitsComboBoxMan should be enabled
		/// </summary>
		private bool GetBitsComboBoxManEnabled()
		{
			if (this.selectedTagType == null || this.selectedDataType == null)
				return false;

			if (ApplicationModel.MainProject.IsModBus)
				return false;

			if (this.selectedTagType.Description.ToLower() == "manufacturer specific" &&
				 this.selectedDataType.Number == 11)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets a bool value that indicates if the decimals textbox should be enabled
		/// Does not check for ManufacturerSpecific tag type, should be combined with GroupManufacturerSpecEnabled
		/// </summary>
		private bool GetDecimalsTextBoxEnabled()
		{
			if (this.selectedDataType == null || this.selectedTagType == null)
				return false;

			// Decimals apply to data type 8 and to the split value types.
			if (this.selectedDataType.Number == 8 ||
				 this.selectedTagType.Number == TagTypeNumber.ValueSplit ||
				 this.selectedTagType.Number == TagTypeNumber.ValueSplitHigh ||
				 this.selectedTagType.Number == TagTypeNumber.ValueSplitLow)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets a bool value that indicates if the unsignedIntStrInReal should be enabled
		/// Does not check for ManufacturerSpecific tag type, should be combined with GroupManufacturerSpecEnabled
		/// </summary>
		private bool GetUnsignedStringRealEnabled()
		{
			if (this.selectedDataType == null)
				return false;

			if (this.selectedDataType.Number == 4 ||
				this.selectedDataType.Number == 5 ||
				this.selectedDataType.Number == 8)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets a bool value that indicates if the precedingZeroIfBCD should be enabled
		/// Does not check for ManufacturerSpecific tag type, should be combined with GroupManufacturerSpecEnabled
		/// </summary>
		private bool GetPrecedingZeroBcdEnabled()
		{
			if (this.selectedTagType == null || this.selectedDataType == null)
				return false;

			if (ApplicationModel.MainProject.IsModBus)
				return false;

			if (this.selectedDataType.Number == 8)
			{
				if (this.selectedTagType.Number == TagTypeNumber.Value ||
					 this.selectedTagType.Number == TagTypeNumber.Record)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets a bool value that indicates if the showVibcode should be enabled
		/// Does not check for ManufacturerSpecific tag type, should be combined with GroupManufacturerSpecEnabled
		/// </summary>
		private bool GetShowVibcodeEnabled()
		{
			if (this.selectedTagType == null || this.selectedDataType == null)
				return false;

			if (this.selectedTagType.Number == TagTypeNumber.Vib || this.selectedTagType.Number == TagTypeNumber.Record)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets a bool value that indicates if the BcdCheckbox should be enabled
		/// Does not check for ManufacturerSpecific tag type, should be combined with GroupManufacturerSpecEnabled
		/// </summary>
		private bool GetBcdCheckboxEnabled()
		{
			if (this.selectedTagType == null || this.selectedDataType == null)
				return false;

			if (ApplicationModel.MainProject.IsModBus)
				return false;

			if (this.selectedTagType.Number == TagTypeNumber.ManufacturerSpecific)
				return true;

			return false;
		}

		/// <summary>
		/// Gets a bool value that indicates if the max chars box should be enabled
		/// </summary>
		private bool GetMaxCharsBoxEnabled()
		{
			if (this.selectedTagType == null || this.selectedDataType == null)
				return false;

			// The register count is only used in Modbus projects, and only for data type 8 on a
			// Value tag; DataTypeBox_SelectionChanged clears it for other data types.
			if (!ApplicationModel.MainProject.IsModBus)
				return false;

			if (this.selectedDataType.Number == 8 && this.selectedTagType.Number == TagTypeNumber.Value)
				return true;

			return false;
		}

		/// <summary>
		/// Gets a bool value that indicates if the scale should be enabled, the scale only applies for a value
		/// </summary>
		private bool GetScaleEnabled()
		{
			if (this.selectedTagType == null)
				return false;

			// ApplyChanges resets the tag's scaling whenever this returns false.
			if (this.selectedTagType.Number == TagTypeNumber.Value ||
				 this.selectedTagType.Number == TagTypeNumber.ValueSplit ||
				 this.selectedTagType.Number == TagTypeNumber.ValueSplitHigh ||
				 this.selectedTagType.Number == TagTypeNumber.ValueSplitLow)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private void initTypes()
		{
			// The expected-type combo shows the keys of PossibleExpectedTypes; the number mapped
			// to a key is what gets saved.
			DatatypeBoxPS.ItemsSource = TagModel.PossibleExpectedTypes.Keys;
			DataTypeBox.SelectedIndex = 0;
			
			BitsComboBoxMan.ItemsSource = viewModel.Bits;
			// Modbus projects show the register fields and hide the bits combo; other projects do
			// the reverse.
			if (ApplicationModel.MainProject.IsModBus)
			{
				this.TagTypes = TagModel.ListTagTypesModbus;
				this.DataTypes = TagModel.ListDataTypesModbus;

				BitBox.Visibility = Visibility.Hidden;
				LabelTagBits.Visibility = Visibility.Hidden;
				MaxCharsBox.Visibility = Visibility.Visible;
				LabelNrReg.Visibility = Visibility.Visible;
				TextBoxModbusReg.Visibility = Visibility.Visible;
				TextBoxModbusReg.IsEnabled = true;
				ModbusLabel.Visibility = Visibility.Visible;
			}
			else
			{
				// An Unspecified project is read as M-Bus OPC, as LoadFromXml reads PROJECTTYPE 0.
				if (ApplicationModel.MainProject.ProjectType == ProjectType.MbusOPC || ApplicationModel.MainProject.ProjectType == ProjectType.Unspecified)
				{
					this.TagTypes = TagModel.ListTagTypesMbus;
					this.DataTypes = TagModel.ListDataTypesMbus;
				}
				else if(ApplicationModel.MainProject.ProjectType == ProjectType.MbusAscii)
				{
					this.TagTypes = TagModel.ListTagTypesMbusAscii;
					this.DataTypes = TagModel.ListDataTypesMbusAscii;
				}

				ModbusLabel.Visibility = Visibility.Hidden;
				BitBox.Visibility = Visibility.Visible;
				LabelTagBits.Visibility = Visibility.Visible;
				MaxCharsBox.Visibility = Visibility.Hidden;
				LabelNrReg.Visibility = Visibility.Hidden;
				TextBoxModbusReg.Visibility = Visibility.Hidden;
				TextBoxModbusReg.IsEnabled = false;
			}

			TagTypeBox.ItemsSource = TagTypes;
			DataTypeBox.ItemsSource = DataTypes;
			// Defaults for a new tag are the first tag type and the second data type. Setting them
			// raises the selection handlers.
			TagTypeBox.SelectedIndex = 0;
			DataTypeBox.SelectedIndex = 1;

			DatatypeBoxPS.SelectedIndex = 0;

		}

		private void SetWriteProperties()
		{
			VibDibTxt.Text = tag.CiDibVib;
			if (tag.ExpectedDataType == null || tag.ExpectedDataType == "")
			{
				DatatypeBoxPS.SelectedIndex = 0;
			}
			else
			{
				int dataType;
				if (int.TryParse(tag.ExpectedDataType, out dataType))
				{
					// Dictionary keys and values enumerate in matching order, so the position of
					// the stored number among the values is the position of its key in the combo.
					int i = 0;
					foreach (var item in TagModel.PossibleExpectedTypes.Values)
					{
						if (item == dataType)
							break;
						i++;
					}
					DatatypeBoxPS.SelectedIndex = i;
				}
				else
				{
					DatatypeBoxPS.SelectedIndex = 0;
				}
			}

			if (!String.IsNullOrEmpty(tag.Option3))
			{
				// byte.Parse needs Option3 to be a decimal number from 0 to 255; bit 0x20 is the
				// reset flag.
				if ((byte.Parse(tag.Option3) & 0x20) == 0x20)
				{
					resetCB.IsChecked = true;
				}
				else
				{
					resetCB.IsChecked = false;
				}
			}
			else
			{
				resetCB.IsChecked = false;
			}

			// The CI field shown depends only on whether the expected type is "16".
			if (tag.ExpectedDataType == "16")
			{
				CIType.Text = "-";
			}
			else
			{
				CIType.Text = "51";
			}
		}

		/// <summary>
		/// Validates certain input field
		/// </summary>
		/// <returns>true if all input fields are correct</returns>
		private bool validateInputFields()
		{
			// Checks run in order and the first failing one ends validation.
			if (!CheckWriteDataType())
				return false;
			if (!InputValidator.ValidateInt(TextBoxDataRecord.Text))
				return false;
			if (!InputValidator.ValidateItemName(TextBoxTagName.Text))
				return false;
			if (!InputValidator.ValidateInt(OffsetTextBox.Text))
				return false;
			if (!InputValidator.ValidateInt(NrOfBytesTextBox.Text))
				return false;
			if (!InputValidator.ValidateInt(DecimalsTextBox.Text))
				return false;
			if (!InputValidator.ValidateInt(TextBoxModbusReg.Text, 0, 65535))
				return false;
			// The data record must be an integer from 0 to 200.
			if (!InputValidator.ValidateInt(TextBoxDataRecord.Text, 0, 200))
				return false;

			return true;
		}

		/// <summary>
		/// Save WriteProperties
		/// </summary>
		private void SaveWriteProperties()
		{
			tag.CiDibVib = VibDibTxt.Text;
			if (String.IsNullOrEmpty(tag.Option3))
			{
				tag.Option3 = "0";
			}
			// 0x20 sets the reset bit; 0xDF clears only that bit and keeps the others. Example: 41
			// becomes 9.
			if (resetCB.IsChecked.Value)
			{
				byte tmp = byte.Parse(tag.Option3);
				tmp |= 0x20;  //Bit setzen
				tag.Option3 = tmp.ToString();
			}
			else
			{
				byte tmp = byte.Parse(tag.Option3);
				tmp &= 0xDF; //Bit löschen
				tag.Option3 = tmp.ToString();
			}
			if (DatatypeBoxPS.SelectedValue != null)
			{
				// Stores the number mapped to the selected key, not the key text.
				tag.ExpectedDataType = TagModel.PossibleExpectedTypes[DatatypeBoxPS.SelectedValue.ToString()].ToString();
			}
		}

		/// <summary>
		/// Moves to next or previous item in the TagPropertiesList of the TagExplorerWindow, if possible. 
		/// </summary>
		/// <param name="moveCondition">The condition that determines, if selection direction is possible.</param>
		/// <param name="direction">Determines the movement direction. Typically, this is either +1 or -1.</param>
		private void MoveSelectedTag(Predicate<MyListView> moveCondition, Int32 direction)
		{
			try
			{
				// Only moves when the list exists and the condition allows it; the form is then
				// reloaded from the newly selected item.
				var tpList = TagWindow.Instance.TagPropertiesList;

				if (tpList != null && moveCondition(tpList))
				{
					tpList.SelectedIndex += direction;
					tpList.ScrollIntoView(tpList.SelectedItem);
					InitFormForExistingTag(tpList.SelectedItem as TagModel);
				}
			}
			catch { }
		}

		private void Apply_Click(object sender, RoutedEventArgs e)
		{
			ApplyChanges();
		}

		private bool ApplyChanges()
		{

			ApplicationModel.IsModified = true;

			if (!validateInputFields())
				return false;

			SaveWriteProperties();

			tag.ChannelName = TextBoxChannelName.Text;
			tag.GroupName = TextBoxGroupName.Text;
			tag.DeviceName = TextBoxDeviceName.Text;

			// if the tag is beeing renamed we need to make sure that there is no tagname colision
			if (tag.TagName != TextBoxTagName.Text)
			{
				//check if the desired tag name already exists
				Boolean exists = false;
				// A device is looked up under its group when one applies, otherwise directly under
				// the channel.
				if (tag.GroupName != "" && ApplicationModel.MainContainer.Root.GetChannel(tag.ChannelName).ContainsGroup(tag.GroupName))
				{
					exists = ApplicationModel.MainContainer.Root.GetChannel(tag.ChannelName).GetGroup(tag.GroupName).GetDevice(tag.DeviceName).ContainsTag(TextBoxTagName.Text);
				}
				else {
					exists = ApplicationModel.MainContainer.Root.GetChannel(tag.ChannelName).GetDevice(tag.DeviceName).ContainsTag(TextBoxTagName.Text);
				}
				// An empty name and a name clash both reject the apply before the tag is renamed.
				if (TextBoxTagName.Text == "" | exists)
				{
					if (exists)
					{
						Dialogs.ShowError(ResourceLanguageHandler.GetValue(485) + " " + TextBoxTagName.Text + " " + ResourceLanguageHandler.GetValue(481));
					}
					else
					{
						Dialogs.ShowError(ResourceLanguageHandler.GetValue(482));
					}
					return false;
				}
				//if there is no colision we can rename
				if (tag.GroupName != "" && ApplicationModel.MainContainer.Root.GetChannel(tag.ChannelName).ContainsGroup(tag.GroupName))
				{
					var device = ApplicationModel.MainContainer.Root.GetChannel(tag.ChannelName).GetGroup(tag.GroupName).GetDevice(tag.DeviceName);
					device.RemoveTag(tag.TagName);
					tag.TagName = TextBoxTagName.Text.Trim();
					device.Tags.Add(tag);
				}
				else
				{
					var device = ApplicationModel.MainContainer.Root.GetChannel(tag.ChannelName).GetDevice(tag.DeviceName);
					device.RemoveTag(tag.TagName);
					tag.TagName = TextBoxTagName.Text.Trim();
					device.Tags.Add(tag);
				}
			}
			tag.Description = TextBoxDescriptionName.Text;
			tag.DataRecord = TextBoxDataRecord.Text;
			if (ApplicationModel.MainProject.IsModBus)
			{
				tag.ModBusRegister = TextBoxModbusReg.Text;
				tag.ModBusRegisterLength = MaxCharsBox.Text;
			}
			try
			{
				// With no type selected the exception is ignored and the stored types stay as they
				// were.
				tag.TagType = ((int)this.selectedTagType.Number).ToString();
				tag.DataType = this.selectedDataType.Number.ToString();
			}
			catch { }
			try
			{
				//ManufacturerspecificGeneral
				if (tag.TagType == "9") //ManufacturerSpecific
				{
					tag.Option1 = OffsetTextBox.Text;
				}
				if (tag.DataType == "8" && tag.TagType == "9")
					tag.Option2 = NrOfBytesTextBox.Text;
				else if (tag.DataType == "11" && tag.TagType == "9")
				{
					tag.Option2 = BitsComboBoxMan.SelectedIndex.ToString();
				}
				else if ((tag.DataType == "11" && tag.TagType == "22") || (tag.DataType == "11" && tag.TagType == "1")) //Value/Status -> Bits-ComboBox für 21-28 bits
				{
					tag.Option2 = BitBox.SelectedIndex.ToString();
				}
				else
				{
					tag.Option2 = "";
				}
				tag.DecimalsIfBSTR = DecimalsTextBox.Text;
			}
			catch { }

			try
			{

				// Option3 is rebuilt here from all checkboxes, so the value written by
				// SaveWriteProperties is replaced; 32 is the 0x20 reset bit. Example: BCD and
				// Reset checked gives 8 + 32 = 40.
				int tmpOption3 = 0;
				if ((bool)UnsignedintstrinCheckbox.IsChecked)
					tmpOption3 |= 0x01;
				if ((bool)PrecedingZcheckBox.IsChecked)
					tmpOption3 |= 0x02;
				if ((bool)ShowVibcodeCheckBox.IsChecked)
					tmpOption3 |= 0x04;
				if ((bool)BcdCheckbox.IsChecked)
					tmpOption3 |= 0x08;
				if ((bool)resetCB.IsChecked)
					tmpOption3 |= 32;  //Bit setzen
				tag.Option3 = tmpOption3.ToString();
			}
			catch { }
			try
			{
				// 1 read, 2 write, 3 read/write, the same codes InitFormForExistingTag reads back.
				if ((bool)ReadRadioButton.IsChecked)
					tag.AccessRights = "1";
				else if ((bool)WriteRadioButton.IsChecked)
					tag.AccessRights = "2";
				else // (3)
					tag.AccessRights = "3";
			}
			catch { }

			// Tags whose type cannot be scaled lose any scaling set earlier.
			if (!viewModel.ScaleEnabled)
			{
				tag.ResetScaling();
			}

			//notify the parent class that tag props have been changed
			if (isNew)
			{
				List<Object> tags = new List<object>();
				tags.Add(tag);
				ApplicationModel.AddUndoObject(new UndoObject(tags, Actions.Added));
				OkButton.Visibility = Visibility.Visible;
				NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this);
				NotifyObservers(ApplicationModel.Actions.DISPLAY_IN_STATUSBAR, ResourceLanguageHandler.GetValue(1528));
				this.Close();
			}
			isNew = false;

			ApplyAddButton.Content = ResourceLanguageHandler.GetValue(15);
			NotifyObservers(ApplicationModel.Actions.UPDATE_TAGLIST, null);

			return true;

		}

		private void close_click(object sender, RoutedEventArgs e)
		{
			NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this);
			this.Close();
		}

		private void TagTypeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.selectedTagType = this.TagTypeBox.SelectedValue as TagType;
			UpdateEnabledStatus();

			if (!viewModel.IsDataRecordEnabled)
			{
				if (!String.IsNullOrEmpty(TextBoxDataRecord.Text))
				{
					// The text box's Tag keeps the last data record while the field is disabled,
					// so switching back to a type that has a data record restores it.
					TextBoxDataRecord.Tag = TextBoxDataRecord.Text;
				}
				TextBoxDataRecord.Text = "";
			}
			else
			{
				if (!String.IsNullOrEmpty((string)TextBoxDataRecord.Tag))
				{
					TextBoxDataRecord.Text = (string)TextBoxDataRecord.Tag;
				}
			}

			try
			{
				switch (this.selectedTagType.Number)
				{
					case TagTypeNumber.ManufacturerSpecific: //Manufacturer specific
						// Restores BCD from bit 0x08 of Option3; an empty or non-numeric Option3
						// throws and is ignored.
						if ((int.Parse(tag.Option3) & 8) == 8)
						{
							BcdCheckbox.IsChecked = true;
						}
						break;
					case TagTypeNumber.Status: //Status
						int i;
						// Index 6 is a position in DataTypes, not a data type number.
						if (DataTypeBox.SelectedIndex == 6 && int.TryParse(tag.Option2, out i))
						{
							BitBox.SelectedIndex = i;
						}
						break;
				}
			}
			catch { }
		}

		private void DataTypeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.selectedDataType = this.DataTypeBox.SelectedValue as DataType;

			UpdateEnabledStatus();
			// A data type missing from the protocol's list leaves nothing selected.
			if (this.selectedDataType == null)
				return;

			int dataType = this.selectedDataType.Number;
			if (!ApplicationModel.MainProject.IsModBus)
			{
				switch (dataType)
				{
					case 8:
						if (this.TagTypeBox.SelectedValue.ToString().ToLower() == "manufacturer specific") //Man specific
						{
							NrOfBytesTextBox.Text = tag.Option2;
						}
						break;
					case 11:
						if (this.TagTypeBox.SelectedValue.ToString().ToLower() == "manufacturer specific") //Man specific
						{
							try
							{
								BitsComboBoxMan.SelectedIndex = int.Parse(tag.Option2);
							}
							catch { }
						}
						break;
				}
			}
			else
			{
				// In Modbus projects the register count only applies to data type 8, so it is
				// cleared otherwise.
				if (dataType != 8)
				{
					MaxCharsBox.Text = "";
				}
			}
		}

		private void scale_click(object sender, RoutedEventArgs e)
		{
			// Only one ScaleWindow at a time; an open one is focused instead of opening another.
			foreach (Window win in Application.Current.Windows)
			{
				if (win.GetType() == typeof(ScaleWindow))
				{
					win.Focus();
					return;
				}
			}

			ScaleWindow scaleWindow = new ScaleWindow(tag);
			scaleWindow.Owner = this;
			scaleWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			// The scale window gets this window's observers so its notifications reach the same
			// listeners.
			foreach (IObserver observer in Observers)
			{
				scaleWindow.AddObserver(observer);
			}

			scaleWindow.ShowDialog();
		}

		private void Ok_Click(object sender, RoutedEventArgs e)
		{
			if (ApplyChanges())
			{
				NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this);
				this.Close();
			}
		}

		private void HelpButt_Click(object sender, RoutedEventArgs e)
		{
			NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
		}

		private void DockableContent_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F1)
			{
				NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
				e.Handled = true;
			}
		}

		private void ReadRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			// Write properties only apply when writing is allowed.
			writePropGroup.IsEnabled = false;
		}

		private void WriteRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			CheckWriteDataType();
			writePropGroup.IsEnabled = true;
		}

		/// <summary>
		/// Checks the selected data type against the selected access rights.
		/// </summary>
		/// <remarks>
		/// Currently the radio button selection has no effect on the data type
		/// selection combo, every combination is accepted.
		/// </remarks>
		private bool CheckWriteDataType()
		{
			return true;
		}

		private void ReadWriteRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			CheckWriteDataType();
			writePropGroup.IsEnabled = true;
		}

		private void TagDirectionUp_Click(object sender, RoutedEventArgs e)
		{
			// Up needs a row above and down needs a row below; with 5 rows, down stops at index 4.
			MoveSelectedTag(lv => lv.SelectedIndex > 0, -1);
		}

		private void TagDirectionDown_Click(object sender, RoutedEventArgs e)
		{
			MoveSelectedTag(lv => lv.SelectedIndex < lv.Items.Count - 1, 1);
		}

		private void TextBoxTagName_TextChanged(object sender, TextChangedEventArgs e)
		{
			InputValidator.ValidateItemName(TextBoxTagName.Text);
		}

		private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}

	}

}
