using Velnoza.Wpf.Localization;
using System.Windows;
using System.Windows.Input;

namespace MbusOpcServerInterface
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MbusOpcServerInterface.Helpers;
    using MbusOpcServerInterface.ViewModels;
    using MbusOpcServerInterface.Wpf.Controls;

    /// <summary>
    /// Interaction logic for DevicePropWin.xaml - form for modifying device properties, or new devices.
    /// </summary>
    public partial class DevicePropWin : ObservableWindow
    {
        /// <summary>
        /// The view model for the device properties window.
        /// </summary>
        private readonly VmDevicePropWin viewModel;

        /// <summary>
        /// The help ID of the device properties window.
        /// </summary>
        private string helpid = "hm_ui_device_properties";

        /// <summary>
        /// The device in modification.
        /// </summary>
        private DeviceModel device = null;

        /// <summary>
        /// The device parent, either the group or the channel model where the device resides.
        /// </summary>
        private object parent = null;

        /// <summary>
        /// Indicates whether a new device is in modification.
        /// </summary>
        private bool isNew = false;

        /// <summary>
        /// Initializes a new instance of the DevicePropWin class.
        /// </summary>
        /// <param name="channelName">
        /// The name of the channel where the device resides.
        /// </param>
        /// <param name="groupName">
        /// The name of the group where the device resides.
        /// </param>
        public DevicePropWin(string channelName, string groupName)
        {
            this.viewModel = new VmDevicePropWin()
            {
                CanEdit = true,
            };

            // InitializeComponent must run before any named control is used below.
            this.InitializeComponent();
            this.device = new DeviceModel
            {
                ChannelName = channelName,
                GroupName = groupName
            };

            // Checking this fires PrimaryAddressRadioB_Checked, which selects address 0 and
            // disables the secondary address fields.
            this.PrimaryAddressRadioB.IsChecked = true;
            this.PrimaryAddressCBox.SelectedIndex = 0;
            // A new device is proposed a free name built from the localized base name.
            this.TextBoxDeviceName.Text = this.device.GetNextFreeName(CsvHelper.MakeProperName(ResourceLanguageHandler.GetValue(607)));
            this.TextBoxChannelName.Text = channelName;
            this.TextBoxGroupName.Text = groupName;
            this.Title = ResourceLanguageHandler.GetValue(607);
            this.ApplyAddButton.Content = ResourceLanguageHandler.GetValue(500);
            this.isNew = true;
            // A new device is confirmed with the Add button only. ApplyChanges closes the window
            // after adding it.
            this.OkButton.Visibility = Visibility.Hidden;
            this.ApplyAddButton.IsDefault = true;
            this.LiveTimeDefault.Content = "(" + this.device.ChacheLiveTimeDefault+")";
            this.NrTelegramsDefault.Content = "(" + this.device.NrOfTelegramsDefault + ")";
            InitReadDefault.Content = ResourceLanguageHandler.GetValue(532);
            // The label shows the default init mode with its subcode or manual reset value. The
            // same text is built in InitFormForExistingDevice.
            switch (this.device.InitReadDefault)
            {
                case "0": InitReadDefault.Content += " (No Init)"; break;
                case "1": InitReadDefault.Content += " (SND__NKE)"; break;
                case "2": InitReadDefault.Content += " (App reset[" + this.device.SubCodeDefault + "])"; break;
                case "3": InitReadDefault.Content += " (SND__NKE + App reset[" + this.device.SubCodeDefault + "])"; break;
                case "4": InitReadDefault.Content += " (Man reset[" + this.device.InitSpecialDefault + "])"; break;
                case "5": InitReadDefault.Content += " (SND__NKE + Man reset[" + this.device.InitSpecialDefault + "])"; break;
                case "6": InitReadDefault.Content += " (Slave Select + SND__NKE)"; break;
                default: InitReadDefault.Content += ""; break;
            }
            this.RetriesDefault.Content = "(" + this.device.RetriesDefault + ")";
            this.TimeoutDefault.Content = "(" + this.device.TimeoutDefault + ")";
            this.DelayDefault.Content = "(" + this.device.DelayDefault + ")";
            this.RestartTimeDefault.Content = "(" + this.device.RestartTimeDefault + ")";
            // A new device starts in the Default init mode, which ApplyChanges stores as "".
            InitReadDefault.IsChecked = true;

            // The view model is bound last. Its CanEdit enables the Apply and OK buttons.
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Initializes a new instance of the DevicePropWin class.
        /// </summary>
        /// <param name="device">
        /// The device model to modify.
        /// </param>
        /// <param name="canEdit">
        /// Indicates whether changes can be made.
        /// </param>
        public DevicePropWin(DeviceModel device, bool canEdit)
        {
            this.viewModel = new VmDevicePropWin()
            {
                CanEdit = canEdit,
            };
            // The form is filled before DataContext is set, as in the other constructor.
            this.InitFormForExistingDevice(device);

            this.DataContext = viewModel;
        }


        /// <summary>
        /// Initializes the form for an existing device.
        /// </summary>
        /// <param name="device">
        /// The device model to be displayed in the form.
        /// </param>
        private void InitFormForExistingDevice(DeviceModel device)
        {
            // A null device is rejected before any control is touched.
            this.device = device ?? throw new ArgumentException("Parameter can not be null.", "device");
            List<ChannelModel> channels = ApplicationModel.MainContainer.Root.Channels;
            // This throws when no channel matches the device's channel name, so the device's
            // channel must exist in the root container.
            this.parent = channels.Where(c => c.ChannelName == device.ChannelName).First();
            this.InitializeComponent();

            this.Title = device.DeviceName;

            this.TextBoxChannelName.Text = device.ChannelName;
            this.TextBoxGroupName.Text = device.GroupName;
            this.TextBoxDeviceName.Text = device.DeviceName;
            this.TextBoxDescriptionName.Text = device.Description;

            string deviceAddressString = device.DeviceAddress;

            // Lengths 4 to 29 are read as a secondary address and anything else as a primary one.
            // The longest padded form, "12345678.FFFF.FF.FF:FFFFFFFF", has 28 characters, and a
            // primary address has at most 3.
            if (deviceAddressString.Length < 30 && deviceAddressString.Length > 3)
            {
                string[] addressSplit = deviceAddressString.Split('.');
                // Missing parts are padded the same way ApplyChanges pads them. For example,
                // "1234.AB" shows as Id "00001234", manufacturer "FFAB", version "FF" and medium
                // "FF".
                this.IdNrTextBox.Text = (addressSplit.Length >= 1 ? addressSplit[0] : "").PadLeft(8, '0');
                this.ManuTextBox.Text = (addressSplit.Length >= 2 ? addressSplit[1] : "").PadLeft(4, 'F');
                this.VersionTextBox.Text = (addressSplit.Length >= 3 ? addressSplit[2] : "").PadLeft(2, 'F');

                if (addressSplit.Length >= 4)
                {
                    // A ':' after the medium marks a fabrication number. Its presence sets the
                    // fabrication checkbox.
                    if (addressSplit[3].Contains(':'))
                    {
                        string[] medFabSplit = addressSplit[3].Split(':');
                        this.MedTextBox.Text = medFabSplit[0].PadLeft(2, 'F');
                        this.FabricationTextBox.Text = medFabSplit[1].PadLeft(8, 'F');
                        this.FabricationCheckbox.IsChecked = true;
                    }
                    else
                    {
                        this.MedTextBox.Text = addressSplit[3].PadLeft(2, 'F');
                        this.FabricationCheckbox.IsChecked = false;
                        this.FabricationTextBox.IsEnabled = false;
                    }
                }
                else
                {
                    this.MedTextBox.Text = "FF";
                }

                // This is checked after the fabrication checkbox is set, so that
                // SecondaryAddressB_Checked enables the fabrication box from the state loaded
                // here.
                this.SecondaryAddressB.IsChecked = true;
            }
            else
            {
                try
                {
                    // The radio button is checked before the value is selected. Its Checked
                    // handler resets the selection to index 0, and running it afterwards would
                    // overwrite the stored address.
                    this.PrimaryAddressRadioB.IsChecked = true;
                    // An address that does not parse, or is not in the list, is ignored and leaves
                    // the first entry selected.
                    this.PrimaryAddressCBox.SelectedValue = Int32.Parse(device.DeviceAddress);
                }
                catch
                {
                    // do nothing
                }
            }

            // Only bit 0 of the stored option is read. An option that does not parse clears the
            // checkbox.
            int deviceOption;
            if (Int32.TryParse(device.DeviceOption, out deviceOption) && (deviceOption & 0x00000001) == 0x00000001)
            {
                this.RvdPrivateCheckbox.IsChecked = true;
            }
            else
            {
                this.RvdPrivateCheckbox.IsChecked = false;
            }

            this.liveTimeTxtBox.Text = device.CacheLiveTime;
            // An empty telegram count means the default applies, so the manual input stays off.
            if (device.NrOfTelegrams == "")
            {
                this.nrOfTelegramsTxtBox.IsEnabled = false;
                this.manualTelegramsCheckBox.IsChecked = false;
            }
            else
            {
                this.nrOfTelegramsTxtBox.IsEnabled = true;
                this.manualTelegramsCheckBox.IsChecked = true;
                this.nrOfTelegramsTxtBox.Text = device.NrOfTelegrams;
            }

            // Both inputs start disabled and are enabled only for the modes that use them.
            this.sndnkeComboBox.IsEnabled = false;
            this.manResetTextBox.IsEnabled = false;
            switch (device.InitRead)
            {
                case "0":
                    noInitRadioButton.IsChecked = true;
                    break;
                case "1":
                    sndnkeRadioButton.IsChecked = true;
                    break;
                case "2":
                    appresetRadioButton.IsChecked = true;
                    sndnkeComboBox.IsEnabled = true;
                    try
                    {
                        // Combo index = subcode + 1, because index 0 holds "-". For example,
                        // subcode "3" selects index 4, whose content is "3". A subcode that does
                        // not parse falls back to "-".
                        this.sndnkeComboBox.SelectedIndex = Int32.Parse(device.SubCode) + 1;
                    }
                    catch
                    {
                        this.sndnkeComboBox.SelectedIndex = 0;
                    }
                    break;
                case "3":
                    sndnkeAppResetRadioButton.IsChecked = true;
                    sndnkeComboBox.IsEnabled = true;
                    try
                    {
                        this.sndnkeComboBox.SelectedIndex = Int32.Parse(device.SubCode) + 1;
                    }
                    catch 
                    {
                        this.sndnkeComboBox.SelectedIndex = 0;
                    }
                    break;
                case "4":
                    manresetRadioButton.IsChecked = true;
                    manResetTextBox.IsEnabled = true;
                    manResetTextBox.Text = device.InitSpecial;
                    break;
                case "5":
                    sndnkeManResetRadioButton.IsChecked = true;
                    manResetTextBox.IsEnabled = true;
                    manResetTextBox.Text = device.InitSpecial;
                    break;
                case "6":
                    slaveselectsndnkeRadioButton.IsChecked = true;
                    break;
                // An unknown or empty InitRead selects the Default button.
                default:
                    InitReadDefault.IsChecked = true;
                    break;
            }
                
            
            this.retriesTxtBox.Text = device.Retries;
            this.timeOutTxtBox.Text = device.Timeout;
            this.delayTxtBox.Text = device.Delay;
            this.restartTxtBox.Text = device.RestartTime;

            this.LiveTimeDefault.Content = "(" + this.device.ChacheLiveTimeDefault + ")";
            this.NrTelegramsDefault.Content = "(" + this.device.NrOfTelegramsDefault + ")";
            InitReadDefault.Content = ResourceLanguageHandler.GetValue(532);
            switch (this.device.InitReadDefault)
            {
                case "0": InitReadDefault.Content += " (No Init)"; break;
                case "1": InitReadDefault.Content += " (SND__NKE)";break;
                case "2": InitReadDefault.Content += " (App reset[" + this.device.SubCodeDefault + "])"; break;
                case "3": InitReadDefault.Content += " (SND__NKE + App reset[" + this.device.SubCodeDefault + "])"; break;
                case "4": InitReadDefault.Content += " (Man reset[" + this.device.InitSpecialDefault + "])"; break;
                case "5": InitReadDefault.Content += " (SND__NKE + Man reset[" + this.device.InitSpecialDefault + "])"; break;
                case "6": InitReadDefault.Content += " (Slave Select + SND__NKE)"; break;
                default: InitReadDefault.Content += ""; break;
            }

            this.RetriesDefault.Content = "(" + this.device.RetriesDefault + ")";
            this.TimeoutDefault.Content = "(" + this.device.TimeoutDefault + ")";
            this.DelayDefault.Content = "(" + this.device.DelayDefault + ")";
            this.RestartTimeDefault.Content = "(" + this.device.RestartTimeDefault + ")";
        }

        /// <summary>
        /// Validates the input fields of the device properties form.
        /// </summary>
        /// <returns>
        /// True when all input fields are filled correctly.
        /// </returns>
        private bool validateInputFields()
        {
            bool inputcorrectPrim = false;
            bool inputcorrectSec = false;

            // validate init read man reset input field
            if (this.sndnkeManResetRadioButton.IsChecked.Value ||
                this.manresetRadioButton.IsChecked.Value)
            {
                if (!InputValidator.ValidateHexString(this.manResetTextBox.Text, false))
                {
                    // The manual reset text is checked as hex only when one of the two manual
                    // reset modes is selected. In every other mode it is ignored.
                    return false;
                }
            }

            //validate primary address input field
            if (this.PrimaryAddressRadioB.IsChecked.Value)
            {
                // The valid primary addresses are 0 to 251 and 254, the same set the combo box
                // lists. The combo box is editable, so typed text is checked here as well.
                if (this.PrimaryAddressCBox.Text != null && this.PrimaryAddressCBox.Text != "")
                {
                    int primaryAddress = 0;
                    if (Int32.TryParse(this.PrimaryAddressCBox.Text, out primaryAddress))
                    {
                        if (primaryAddress == 254)
                        {
                            inputcorrectPrim = true;
                        }
                        else if (InputValidator.ValidateInt(this.PrimaryAddressCBox.Text, 0, 251))
                        {
                            inputcorrectPrim = true;
                        }
                    }
                }
                if (inputcorrectPrim &&
                    InputValidator.ValidateInt(this.liveTimeTxtBox.Text) &&
                    InputValidator.ValidateInt(this.nrOfTelegramsTxtBox.Text) &&
                    InputValidator.ValidateInt(this.retriesTxtBox.Text) &&
                    InputValidator.ValidateInt(this.delayTxtBox.Text) &&
                    InputValidator.ValidateInt(this.timeOutTxtBox.Text) &&
                    InputValidator.ValidateInt(this.restartTxtBox.Text) &&
                    InputValidator.ValidateItemName(this.TextBoxDeviceName.Text))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            //validate secondary address input fields
            if (
                InputValidator.ValidateBCDString(this.IdNrTextBox.Text, false) &&
                InputValidator.ValidateHexString(this.ManuTextBox.Text, false) &&
                InputValidator.ValidateHexString(this.VersionTextBox.Text, false) &&
                InputValidator.ValidateHexString(this.MedTextBox.Text, false)
               )
            {
                inputcorrectSec = true;
            }

            if (inputcorrectSec &&
                    InputValidator.ValidateInt(this.liveTimeTxtBox.Text) &&
                    InputValidator.ValidateInt(this.nrOfTelegramsTxtBox.Text) &&
                    InputValidator.ValidateInt(this.retriesTxtBox.Text) &&
                    InputValidator.ValidateInt(this.delayTxtBox.Text) &&
                    InputValidator.ValidateInt(this.timeOutTxtBox.Text) &&
                    InputValidator.ValidateInt(this.restartTxtBox.Text) &&
                    InputValidator.ValidateItemName(this.TextBoxDeviceName.Text))
            {
                return true;
            }
            return false;
        }

        // gets the current subcode string from the content of the selected sndnkeComboBox item.
        private string getSubCodeString()
        {
            int deviceSubCode;
            // The "-" entry does not parse and yields "". A missing selection throws, which the
            // callers catch and turn into "".
            if(!Int32.TryParse(((System.Windows.Controls.ComboBoxItem)this.sndnkeComboBox.SelectedItem).Content.ToString(), out deviceSubCode))
            {
                return "";
            }
            return deviceSubCode.ToString();
        }

        /// <summary>
        /// Applies the changes to the device being modified.
        /// </summary>
        /// <returns>
        /// True when all changes were applied. False when validation failed and form is kept open.
        /// </returns>
        private bool ApplyChanges()
        {
            ApplicationModel.IsModified = true;
            // Returning false here keeps the form open and leaves the model untouched from this
            // point on.
            if (!this.validateInputFields()) return false;

            //set addressstring of device
            if (this.SecondaryAddressB.IsChecked.Value)
            {
                // The address is rebuilt from padded parts, e.g. "12345678.FFAB.FF.07" or, with a
                // fabrication number, "12345678.FFAB.FF.07:00000001". InitFormForExistingDevice
                // parses exactly this layout back.
                string addr1 = this.IdNrTextBox.Text.PadLeft(8, '0');
                string addr2 = this.ManuTextBox.Text.PadLeft(4, 'F');
                string addr3 = this.VersionTextBox.Text.PadLeft(2, 'F');
                string addr4 = this.MedTextBox.Text.PadLeft(2, 'F');
                string addr5 = "";
  
                if (this.FabricationCheckbox.IsChecked.Value)
                {
                    addr5 = this.FabricationTextBox.Text.PadLeft(8, 'F');
                    this.device.DeviceAddress = addr1 + "." + addr2 + "." + addr3 + "." + addr4 + ":" + addr5;
                }
                else
                {
                    this.device.DeviceAddress = addr1 + "." + addr2 + "." + addr3 + "." + addr4;
                }
                // The padded parts are written back so the form shows what was stored. The
                // fabrication box is emptied when the checkbox is off.
                this.IdNrTextBox.Text = addr1;
                this.ManuTextBox.Text = addr2;
                this.VersionTextBox.Text = addr3;
                this.MedTextBox.Text = addr4;
                this.FabricationTextBox.Text = addr5;
            }
            else
            {
                try
                {
                    this.device.DeviceAddress = this.PrimaryAddressCBox.SelectedValue.ToString(); 
                }
                catch
                {
                    //do nothing
                }
            }
            
            //if a new name is used in device, check that it is free and rename the device in its tags
            if (device.DeviceName != TextBoxDeviceName.Text)
            {
                bool alreadyExist = false;
                // A name must be unique within the group when the group exists in the channel,
                // otherwise within the channel itself. The same choice is made below when the
                // device is re-inserted.
                if (device.GroupName != "" && ApplicationModel.MainContainer.Root.GetChannel(device.ChannelName).ContainsGroup(device.GroupName))
                {
                    alreadyExist = ApplicationModel.MainContainer.Root.GetChannel(device.ChannelName).GetGroup(device.GroupName).ContainsDevice(TextBoxDeviceName.Text);
                }
                else
                {
                    alreadyExist = ApplicationModel.MainContainer.Root.GetChannel(device.ChannelName).ContainsDevice(TextBoxDeviceName.Text);
                }
                // An empty name reports a different message from a duplicate one. Both return
                // false before any tag or container is changed.
                if((TextBoxDeviceName.Text == "") | (alreadyExist))
                {
                    if (alreadyExist)
                    {
                        Dialogs.ShowError(ResourceLanguageHandler.GetValue(483) + " " + TextBoxDeviceName.Text+" "+ ResourceLanguageHandler.GetValue(481));
                    }
                    else
                    {
                        Dialogs.ShowError(ResourceLanguageHandler.GetValue(482));
                    }   
                    return false;
                }

                foreach (TagModel tag in device.Tags)
                {
                    // Tags receive the trimmed name, matching the name given to the device below.
                    tag.DeviceName = TextBoxDeviceName.Text.Trim();
                }

            }

            //then remove the device from its group or channel and add it again under the new name
            if ((device.GroupName != "") && ApplicationModel.MainContainer.Root.GetChannel(device.ChannelName).ContainsGroup(device.GroupName))
            {
                // The device is removed under its current name before DeviceName is reassigned,
                // because RemoveDevice looks it up by name. This remove-and-add runs even when the
                // name is unchanged.
                GroupModel old = ApplicationModel.MainContainer.Root.GetChannel(device.ChannelName).GetGroup(device.GroupName);
                old.IsExpanded = true;
                old.RemoveDevice(device.DeviceName);
                device.DeviceName = TextBoxDeviceName.Text.Trim();
                old.Devices.Add(device);
            }
            else
            {
                ChannelModel old = ApplicationModel.MainContainer.Root.GetChannel(device.ChannelName);
                old.RemoveDevice(device.DeviceName);
                device.DeviceName = TextBoxDeviceName.Text.Trim();
                old.Devices.Add(device);
            }

            //set the other new values
            device.ChannelName = TextBoxChannelName.Text;
            device.Description = TextBoxDescriptionName.Text;
            device.CacheLiveTime =this.liveTimeTxtBox.Text;

            device.NrOfTelegrams = this.nrOfTelegramsTxtBox.Text;

            // The codes "0" to "6" here must match both switches that display InitRead and
            // InitReadDefault. No selection, which is the Default button, stores "".
            if (noInitRadioButton.IsChecked.Value)
            {
                device.InitRead = "0";
            } 
            else if (sndnkeRadioButton.IsChecked.Value)
            {
                device.InitRead = "1";
            }
            else if(appresetRadioButton.IsChecked.Value)
            {
                device.InitRead = "2";
                try
                {
                    device.SubCode = this.getSubCodeString();
                }
                catch
                {
                    device.SubCode = "";
                }  
            }
            else if (sndnkeAppResetRadioButton.IsChecked.Value)
            {
                device.InitRead = "3";
                try
                {
                    device.SubCode = this.getSubCodeString();
                }
                catch
                {
                    device.SubCode = "";
                }
            }
            else if (manresetRadioButton.IsChecked.Value)
            {
                device.InitRead = "4";
                device.InitSpecial = this.manResetTextBox.Text;
            }
            else if (sndnkeManResetRadioButton.IsChecked.Value)
            {
                device.InitRead = "5";
                device.InitSpecial = this.manResetTextBox.Text;
            }
            else if (slaveselectsndnkeRadioButton.IsChecked.Value)
            {
                device.InitRead = "6";
            }
            else
            {
                device.InitRead = "";
            }

            device.Retries = retriesTxtBox.Text;
            device.Timeout = timeOutTxtBox.Text;
            device.Delay = delayTxtBox.Text;
            device.RestartTime = restartTxtBox.Text;

            try
            {
                // Bit 0 of the device option is the private-data flag. A value of zero is stored
                // as an empty string rather than "0". The reader uses TryParse and treats "" as no
                // flags.
                int deviceOption = 0;
                if (this.RvdPrivateCheckbox.IsChecked.Value)
                {
                    deviceOption |= 0x00000001;
                }
                if(deviceOption != 0)
                {
                    device.DeviceOption = deviceOption.ToString();
                }
                else
                {
                    device.DeviceOption = "";
                }
            }
            catch
            {
                // do nothing
            }

            //add if new
            if (isNew)
            {
                // Only a new device records an "Added" undo entry and reports to the status bar.
                isNew = false;
                ApplicationModel.AddUndoObject(new UndoObject(new List<object> { device }, Actions.Added));
                NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this);
                NotifyObservers(ApplicationModel.Actions.DISPLAY_IN_STATUSBAR, ResourceLanguageHandler.GetValue(1529));
                this.Close();
            }
            isNew = false;
            // After the first successful apply the button reads as Apply rather than Add.
            ApplyAddButton.Content = ResourceLanguageHandler.GetValue(15);
            // Observers refresh the view and the device is selected in it.
            NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);
            device.IsSelected = true;
            return true;
        }

        /// <summary>
        /// Called when the Apply button is clicked.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            this.ApplyChanges();
        }

        /// <summary>
        /// Called when the Close button is clicked.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void close_click(object sender, RoutedEventArgs e)
        {
            NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this);
            this.Close();
        }

        /// <summary>
        /// Called when the radio button for selecting a primary address is checked.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void PrimaryAddressRadioB_Checked(object sender, RoutedEventArgs e)
        {
            this.PrimaryAddressCBox.IsEnabled = true;
            // Switching to primary addressing always resets the selection to address 0.
            this.PrimaryAddressCBox.SelectedIndex = 0;
            this.SecAddressSP.IsEnabled = false;
        }

        /// <summary>
        /// Called when the radio button for selecting a secondary address is checked.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void SecondaryAddressB_Checked(object sender, RoutedEventArgs e)
        {
            this.PrimaryAddressCBox.IsEnabled = false;
            this.SecAddressSP.IsEnabled = true;
            // The fabrication box follows its checkbox only while secondary addressing is active.
            if (FabricationCheckbox.IsChecked.Value)
            {
                FabricationTextBox.IsEnabled = true;
            }
            else
            {
                FabricationTextBox.IsEnabled = false;
            }
        }

        /// <summary>
        /// Called when the manual telegrams count checkbox is checked.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void manualTelegramsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.nrOfTelegramsTxtBox.IsEnabled = true;
        }

        /// <summary>
        /// Called when the manual telegrams count checkbox is unchecked.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void manualTelegramsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.nrOfTelegramsTxtBox.IsEnabled = false;
            this.nrOfTelegramsTxtBox.Text = "";
            // This writes to the model at once, before Apply, resetting the count to the value a
            // new DeviceModel carries. An empty NrOfTelegrams is what InitFormForExistingDevice
            // reads as "not manual".
            device.NrOfTelegrams = new DeviceModel().NrOfTelegrams;
        }

        /// <summary>
        /// Called when the radio button for sending app reset is checked, the initialization is enabled.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void sndnkeAppResetRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.sndnkeComboBox.IsEnabled = true;
        }

        /// <summary>
        /// Called when the radio button for sending app reset is unchecked, the initialization is disabled.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void sndnkeAppResetRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.sndnkeComboBox.IsEnabled = false;
        }

        /// <summary>
        /// Called when the radio button for sending manual reset is checked, the initialization is enabled.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void sndnkeManResetRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.manResetTextBox.IsEnabled = true;
        }

        /// <summary>
        /// Called when the radio button for sending manual reset is unchecked, the initialization is disabled.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void sndnkeManResetRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.manResetTextBox.IsEnabled = false;
        }

        /// <summary>
        /// Called when the radio button for manual reset is checked, the initialization is enabled.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void manresetRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.manResetTextBox.IsEnabled = true;
        }

        /// <summary>
        /// Called when the radio button for manual reset is unchecked, the initialization is disabled.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void manresetRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.manResetTextBox.IsEnabled = false;
        }

        /// <summary>
        /// Called when the OK button is clicked to apply changes.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // The window closes only when the changes were applied, so a validation failure keeps
            // it open.
            if (this.ApplyChanges())
            {
                NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this);
                this.Close();
            }
        }

        /// <summary>
        /// Called when any key is pressed on the device properties form.
        /// </summary> 
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void DockableContent_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                this.NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
                // Marking the key as handled keeps F1 from being routed any further.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called when the help button is clicked.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void HelpButt_Click(object sender, RoutedEventArgs e)
        {
            this.NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
        }

        /// <summary>
        /// Called when the move device up button is clicked.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void DeviceDirectionUp_Click(object sender, RoutedEventArgs e)
        {
            this.MoveSelectedTag((MyListView lv) => { return lv.SelectedIndex > 0; }, -1);
        }

        /// <summary>
        /// Called when the move device down button is clicked.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void DeviceDirectionDown_Click(object sender, RoutedEventArgs e)
        {
            this.MoveSelectedTag((MyListView lv) => { return lv.SelectedIndex < lv.Items.Count - 1; }, 1);
        }

        /// <summary>
        /// Moves the selected device according to given condition.
        /// </summary>
        /// <param name="moveCondition">
        /// A predicate for allowing device movement.
        /// </param>
        /// <param name="direction">
        /// Movement direction in terms of device positions.
        /// </param>
        private void MoveSelectedTag(Predicate<MyListView> moveCondition, int direction)
        {
            int startingSelectedIndex = -1;
            try
            {
                // The device list of the main device view is stepped through in the given
                // direction.
                MyListView deviceList = DeviceWindow.DeviceListView;
                if (deviceList != null)
                {
                    startingSelectedIndex = deviceList.SelectedIndex;
                    while(moveCondition(deviceList))
                    {
                        deviceList.SelectedIndex = deviceList.SelectedIndex + direction;
                        // List entries that are not devices are skipped, so only a DeviceModel is
                        // loaded into the form.
                        if (deviceList.SelectedItem.GetType() == typeof(DeviceModel))
                        {
                            deviceList.ScrollIntoView(deviceList.SelectedItem);
                            this.InitFormForExistingDevice(deviceList.SelectedItem as DeviceModel);
                            return;
                        }
                    }
                    // When no device is found in that direction, the original selection is
                    // restored.
                    deviceList.SelectedIndex = startingSelectedIndex;
                }
            }
            catch(Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Called when something is written in the device name field.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void TextBoxDeviceName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            InputValidator.ValidateItemName(TextBoxDeviceName.Text);

        }

        /// <summary>
        /// Called when the manufacturer fabrication checkbox is checked.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void FabricationCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            FabricationTextBox.IsEnabled = true;
        }

        /// <summary>
        /// Called when the manufacturer fabrication checkbox is unchecked.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event object.
        /// </param>
        private void FabricationCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            FabricationTextBox.IsEnabled = false;
        }
    }
}
