/*
 * A WPF dialog that creates a new channel or edits an existing ChannelModel, working on the
 * control values rather than on bindings. The parameterless constructor builds a fresh model with
 * a generated name and default-value labels, and the two-argument constructor copies an existing
 * model's string fields and numeric codes into the controls. ApplyChanges validates the controls,
 * moves the model within ApplicationModel.MainContainer.Root.Channels when its name changes,
 * writes every control back into the model, and raises observer notifications. Apply and OK both
 * go through ApplyChanges; the remaining handlers enable, disable or show controls that depend on
 * a radio button, check box or the other address box.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MbusOpcServerInterface.Helpers;
using MbusOpcServerInterface.ViewModels;
using MbusOpcServerInterface.Wpf.Controls;
using Velnoza.Wpf.Localization;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Interaction logic for ChannelPropWin.xaml
    /// </summary>
    public partial class ChannelPropWin : ObservableWindow
    {
        /// <summary>
        /// Set as the DataContext at the end of each constructor; its CanEdit flag is true for a
        /// new channel and taken from the caller when editing.
        /// </summary>
        VmChannelPropWin _viewModel;
        /// <summary>
        /// The model that ApplyChanges writes into; in edit mode this is the caller's instance, so
        /// changes land on it in place.
        /// </summary>
        private ChannelModel channel;
        /// <summary>
        /// True only after the parameterless constructor; the first successful ApplyChanges uses it
        /// to record an undo entry and close the window, then clears it.
        /// </summary>
        private bool isNew;
        /// <summary>
        /// Help topic id sent with every SHOW_HELP notification from F1 or the help button.
        /// </summary>
        private string helpid = "hm_ui_channel_properties";
        /// <summary>
        /// Reconnect time shown for a new channel, or when the edited model's ReconnectTime is
        /// empty.
        /// </summary>
        private string sReconnectDefault = "60000";
        /// <summary>
        /// Shown in the DNS cache timeout box when the edited model's DnsCacheTimeout is empty.
        /// </summary>
        private readonly string sDnsCacheTimeoutDefault = "0";

        /// <summary>
        /// Sets up the window for adding a channel. OK is hidden, so the Apply/Add button both
        /// saves and closes.
        /// </summary>
        public ChannelPropWin()
        {
            _viewModel = new VmChannelPropWin(){CanEdit = true};

            InitializeComponent();
            // The fresh model supplies the default values shown in the labels and picks a free
            // name for the new channel.
            channel = new ChannelModel();
            udpSCRadioButton.IsChecked = true;
            reconnectTxtBox.Text = sReconnectDefault;
            // Resource 568 is passed through CsvHelper.MakeProperName, and the model then returns
            // the next free name built from that base.
            TextBoxChannelName.Text =
                channel.GetNextFreeName(
                CsvHelper.MakeProperName(ResourceLanguageHandler.GetValue(568)));
            this.Title = ResourceLanguageHandler.GetValue(568);
            ApplyAddButton.Content = ResourceLanguageHandler.GetValue(500);
            isNew = true;
            OkButton.Visibility = Visibility.Hidden;
            ApplyAddButton.IsDefault = true;
            // Each default label shows the model's default in parentheses, e.g. a RetriesDefault
            // of "3" reads "(3)".
            LiveTimeDefault.Content = "(" + channel.ChacheLiveTimeDefault + ")";
            NrTelegramsDefault.Content = "(" + channel.NrOfTelegramsDefault + ")";
            // The default init radio corresponds to an empty InitRead, which ApplyChanges writes
            // when none of the specific init radios is checked.
            InitReadDefault.IsChecked = true;
            InitReadDefault.Content = ResourceLanguageHandler.GetValue(532);
            // Appends a description of the default init code (0 to 6) to the label; e.g. "2" with
            // SubCodeDefault "5" appends " (App reset[5])". Any other code appends nothing.
            switch (channel.InitReadDefault)
            {
                case "0":
                    InitReadDefault.Content += " (No Init)"; break;
                case "1":
                    InitReadDefault.Content += " (SND__NKE)"; break;
                case "2":
                    InitReadDefault.Content += " (App reset[" + channel.SubCodeDefault + "])"; break;
                case "3":
                    InitReadDefault.Content += " (SND__NKE + App reset[" + channel.SubCodeDefault + "])"; break;
                case "4":
                    InitReadDefault.Content += " (Man reset[" + channel.InitSpecialDefault + "])"; break;
                case "5":
                     InitReadDefault.Content += " (SND__NKE + Man reset[" + channel.InitSpecialDefault + "])"; break;
                case "6":
                     InitReadDefault.Content += " (Slave Select + SND__NKE)"; break;
                default:
                    InitReadDefault.Content += ""; break;
            }
            RetriesDefault.Content = "(" + channel.RetriesDefault + ")";
            TimeoutDefault.Content = "(" + channel.TimeoutDefault + ")";
            DelayDefault.Content = "(" + channel.DelayDefault + ")";
            RestartTimeDefault.Content = "(" + channel.RestartTimeDefault + ")";
            AutoDisconnectDefault.Content = "(" + channel.AutoDisconnectDefault + ")";
            AutoDisconnectTimeDefault.Content = "(" + channel.AutoDisconnectTimeDefault + ")";
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// Sets up the window for editing an existing model by copying its stored strings and codes
        /// into the controls.
        /// </summary>
        public ChannelPropWin(ChannelModel channel, bool canEdit)
        {
            _viewModel = new VmChannelPropWin{CanEdit = canEdit};
            this.channel = channel;
            InitializeComponent();
            this.Title = channel.ChannelName;
            TextBoxChannelName.Text = channel.ChannelName;
            TextBoxDescriptionName.Text = channel.Description;
            // The stored address goes to the IP box when it validates as an IP string and to the
            // DNS box otherwise. The TextChanged handlers then disable whichever box is left
            // empty.
            if (InputValidator.ValidateIPString(channel.IpAddress, false))
                ipTxtBox.Text = channel.IpAddress;
            else
                dnsTxtBox.Text = channel.IpAddress;
            portTxtBox.Text = channel.PortNumber;
            if (channel.ReconnectTime == "")
                reconnectTxtBox.Text = sReconnectDefault;
            else
                reconnectTxtBox.Text = channel.ReconnectTime;

            // ComMode codes: "0" TCP, "2" UDP, "4" serial. Any other value checks no mode radio
            // here.
            switch (channel.ComMode)
            {
                case "0":
                    tcpSCRadioButton.IsChecked = true;
                    break;
                case "2":
                    udpSCRadioButton.IsChecked = true;
                    break;
                case "4":
                    serialRadioButton.IsChecked = true;
                    break;
            }

            // ComPort is 1-based and the combo index is 0-based, so COM3 selects index 2. Any
            // exception from the assignment is ignored.
            try
            {
                comPortComboBox.SelectedIndex = channel.ComPort - 1;
            }
            catch { }

            try
            {
                // Baudrate is stored as a combo index string, not as a rate; an empty or
                // non-numeric value makes int.Parse throw, and the selection is then left as it
                // was.
                baudrateComboBox.SelectedIndex = int.Parse(channel.Baudrate);
            }
            catch { }

            liveTimeTxtBox.Text = channel.CacheLiveTime;
            // An empty NrOfTelegrams means the manual count is off, so the box is disabled and the
            // check box is cleared.
            if (channel.NrOfTelegrams == "")
            {
                nrOfTelegramsTxtBox.IsEnabled = false;
                manualTelegramsCheckBox.IsChecked = false;
            }
            else
            {
                nrOfTelegramsTxtBox.IsEnabled = true;
                manualTelegramsCheckBox.IsChecked = true;
                nrOfTelegramsTxtBox.Text = channel.NrOfTelegrams;
            }
            // Both dependent inputs start disabled, and only the init codes that use them enable
            // them again.
            sndnkeComboBox.IsEnabled = false;
            manResetTextBox.IsEnabled = false;
            switch (channel.InitRead)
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
                        // The combo index is SubCode + 1, so SubCode "0" selects item 1 and "3"
                        // selects item 4. An empty or unparsable SubCode selects item 0.
                        sndnkeComboBox.SelectedIndex = int.Parse(channel.SubCode) + 1;
                    }
                    catch
                    {
                        sndnkeComboBox.SelectedIndex = 0;
                    }
                    break;
                case "3":
                    sndnkeAppResetRadioButton.IsChecked = true;
                    sndnkeComboBox.IsEnabled = true;
                    try
                    {
                        sndnkeComboBox.SelectedIndex = int.Parse(channel.SubCode) + 1;
                    }
                    catch
                    {
                        sndnkeComboBox.SelectedIndex = 0;
                    }
                    break;
                case "4":
                    manresetRadioButton.IsChecked = true;
                    manResetTextBox.IsEnabled = true;
                    manResetTextBox.Text = channel.InitSpecial;
                    break;
                case "5":
                    sndnkeManResetRadioButton.IsChecked = true;
                    manResetTextBox.IsEnabled = true;
                    manResetTextBox.Text = channel.InitSpecial;
                    break;
                case "6":
                    slaveselectsndnkeRadioButton.IsChecked = true;
                    break;
                // An empty or unknown InitRead selects the default init radio.
                default:
                    InitReadDefault.IsChecked = true;
                    break;
            }
            retriesTxtBox.Text = channel.Retries;
            timeOutTxtBox.Text = channel.Timeout;
            delayTxtBox.Text = channel.Delay;
            restartTxtBox.Text = channel.RestartTime;
            if (channel.DnsCacheTimeout == "")
                dnsCacheTimeoutTxtBox.Text = sDnsCacheTimeoutDefault;
            else
                dnsCacheTimeoutTxtBox.Text = channel.DnsCacheTimeout;
            autoDisconnectTimeTextBox.Text = channel.AutoDisconnectTime;
            // Any non-empty AutoDisconnect value checks the box; ApplyChanges writes back only "1"
            // or "".
            if (channel.AutoDisconnect == "")
                autoDisconnectCheckBox.IsChecked = false;
            else
                autoDisconnectCheckBox.IsChecked = true;

            // The default labels are rebuilt exactly as in the parameterless constructor.
            LiveTimeDefault.Content = "(" + channel.ChacheLiveTimeDefault + ")";
            NrTelegramsDefault.Content = "(" + channel.NrOfTelegramsDefault + ")";
            InitReadDefault.Content = ResourceLanguageHandler.GetValue(532);
            switch (channel.InitReadDefault)
            {
                case "0":
                    InitReadDefault.Content += " (No Init)"; break;
                case "1":
                    InitReadDefault.Content += " (SND__NKE)"; break;
                case "2":
                    InitReadDefault.Content += " (App reset[" + channel.SubCodeDefault + "])"; break;
                case "3":
                    InitReadDefault.Content += " (SND__NKE + App reset[" + channel.SubCodeDefault + "])"; break;
                case "4":
                    InitReadDefault.Content += " (Man reset[" + channel.InitSpecialDefault + "])"; break;
                case "5":
                    InitReadDefault.Content += " (SND__NKE + Man reset[" + channel.InitSpecialDefault + "])"; break;
                case "6":
                    InitReadDefault.Content += " (Slave Select + SND__NKE)"; break;
                default:
                    InitReadDefault.Content += ""; break;
            }
            RetriesDefault.Content = "(" + channel.RetriesDefault + ")";
            TimeoutDefault.Content = "(" + channel.TimeoutDefault + ")";
            DelayDefault.Content = "(" + channel.DelayDefault + ")";
            RestartTimeDefault.Content = "(" + channel.RestartTimeDefault + ")";
            AutoDisconnectDefault.Content = "(" + channel.AutoDisconnectDefault + ")";
            AutoDisconnectTimeDefault.Content = "(" + channel.AutoDisconnectTimeDefault + ")";
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// Returns false on the first failing check without showing any message. The hex check on
        /// the manual reset text runs only when a manual reset radio is selected.
        /// </summary>
        private bool validateInputFields()
        {
            // IsChecked is a nullable bool, so the cast throws if a radio button is ever
            // indeterminate.
            if (((bool)sndnkeManResetRadioButton.IsChecked) ||
                ((bool)manresetRadioButton.IsChecked))
            {
                if (!InputValidator.ValidateHexString(manResetTextBox.Text, false))
                    return false;
            }
            // The port and auto-disconnect time must be integers from 0 to 65535. The IP box is
            // checked with the second argument true, unlike the false used when the IP is loaded
            // or opened in a browser.
            if (InputValidator.ValidateInt(liveTimeTxtBox.Text) &&
                InputValidator.ValidateInt(nrOfTelegramsTxtBox.Text) &&
                InputValidator.ValidateInt(retriesTxtBox.Text) &&
                InputValidator.ValidateInt(delayTxtBox.Text) &&
                InputValidator.ValidateInt(timeOutTxtBox.Text) &&
                InputValidator.ValidateInt(restartTxtBox.Text) &&
                InputValidator.ValidateItemName(TextBoxChannelName.Text) &&
                InputValidator.ValidateIPString(ipTxtBox.Text, true) &&
                InputValidator.ValidateInt(portTxtBox.Text, 0, 65535) &&
                InputValidator.ValidateInt(reconnectTxtBox.Text) &&
                InputValidator.ValidateInt(autoDisconnectTimeTextBox.Text, 0,65535))
                return true;
            return false;
        }

        /// <summary>
        /// Reads the selected combo item's text and returns it as a normalised integer string, or
        /// "" when the text is not a number. With no selection, the null ComboBoxItem makes
        /// .Content throw, and the callers catch this and store "".
        /// </summary>
        private string getSubCodeString()
        {
            int result;
            if (int.TryParse(((sndnkeComboBox.SelectedItem) as ComboBoxItem).Content.ToString(), out result))
            {
                return result.ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns false and keeps the model unchanged when validation or the name check fails. On
        /// success it writes every control into the model and notifies observers. For a new channel
        /// it also closes the window.
        /// </summary>
        private bool ApplyChanges()
        {
            if (!validateInputFields())
            {
                return false;
            }

            // Set as soon as validation passes, before the name check that can still return false.
            ApplicationModel.IsModified = true;
            // Rename path. An empty name or one already in Root is rejected with an error dialog.
            // The emptiness and duplicate checks use the raw text, but the stored name is trimmed.
            if (channel.ChannelName != TextBoxChannelName.Text)
            {
                bool containsName = ApplicationModel.MainContainer.Root.ContainsChannel(TextBoxChannelName.Text);
                if ((TextBoxChannelName.Text == "") || (containsName))
                {
                    if (containsName)
                        Dialogs.ShowError(ResourceLanguageHandler.GetValue(480) + " " + TextBoxChannelName.Text + " " + ResourceLanguageHandler.GetValue(481));
                    else
                        Dialogs.ShowError(ResourceLanguageHandler.GetValue(482));
                    return false;
                }
                // Removes the entry under the old name, then adds the same object back under the
                // new one. A new model joins Root.Channels only through this branch.
                ApplicationModel.MainContainer.Root.RemoveChannel(channel.ChannelName);
                channel.ChannelName = TextBoxChannelName.Text.Trim();
                ApplicationModel.MainContainer.Root.Channels.Add(channel);
            }

            channel.Description = TextBoxDescriptionName.Text;
            // A non-empty IP box takes precedence over the DNS box; if both are empty, the address
            // is stored as "".
            if (ipTxtBox.Text.Length > 0)
                channel.IpAddress = ipTxtBox.Text;
            else if (dnsTxtBox.Text.Length > 0)
                channel.IpAddress = dnsTxtBox.Text;
            else
                channel.IpAddress = "";
            channel.PortNumber = portTxtBox.Text;
            channel.ReconnectTime = reconnectTxtBox.Text;
            // If no mode radio is checked, ComMode keeps its previous value.
            if ((bool)tcpSCRadioButton.IsChecked)
                channel.ComMode = "0";
            else if ((bool)udpSCRadioButton.IsChecked)
                channel.ComMode = "2";
            else if ((bool)serialRadioButton.IsChecked)
                channel.ComMode = "4";
            // Converts back to 1-based: index 2 stores COM3, and no selection (-1) stores 0.
            channel.ComPort = comPortComboBox.SelectedIndex + 1;
            channel.Baudrate = baudrateComboBox.SelectedIndex.ToString();
            channel.CacheLiveTime = liveTimeTxtBox.Text;
            // When the manual check box is off, its Unchecked handler has emptied this box, so ""
            // is saved, which the edit constructor reads back as unchecked.
            channel.NrOfTelegrams = nrOfTelegramsTxtBox.Text;
            // Maps the init radios to the same codes "0" to "6" that the edit constructor reads.
            // The sub code is saved only for codes 2 and 3, and the manual reset text only for 4
            // and 5.
            if ((bool)noInitRadioButton.IsChecked)
            {
                channel.InitRead = "0";
            }
            else if ((bool)sndnkeRadioButton.IsChecked)
            {
                channel.InitRead = "1";
            }
            else if ((bool)appresetRadioButton.IsChecked)
            {
                channel.InitRead = "2";
                try
                {
                    channel.SubCode = getSubCodeString();
                }
                catch
                {
                    channel.SubCode = "";
                }
            }
            else if ((bool)sndnkeAppResetRadioButton.IsChecked)
            {
                channel.InitRead = "3";
                try
                {
                    channel.SubCode = getSubCodeString();
                }
                catch
                {
                    channel.SubCode = "";
                }
            }
            else if ((bool)manresetRadioButton.IsChecked)
            {
                channel.InitRead = "4";
                channel.InitSpecial = manResetTextBox.Text;
            }
            else if ((bool)sndnkeManResetRadioButton.IsChecked)
            {
                channel.InitRead = "5";
                channel.InitSpecial = manResetTextBox.Text;
            }
            else if ((bool)slaveselectsndnkeRadioButton.IsChecked)
            {
                channel.InitRead = "6";
            }
            else
            {
                // No specific init radio checked, i.e. the default radio, stores an empty code.
                channel.InitRead = "";
            }

            channel.Retries = retriesTxtBox.Text;
            channel.Timeout = timeOutTxtBox.Text;
            channel.Delay = delayTxtBox.Text;
            channel.RestartTime = restartTxtBox.Text;
            channel.DnsCacheTimeout = dnsCacheTimeoutTxtBox.Text;
            if (autoDisconnectCheckBox.IsChecked == true)
                channel.AutoDisconnect = "1";
            else
                channel.AutoDisconnect = "";
            channel.AutoDisconnectTime = autoDisconnectTimeTextBox.Text;

            // A new channel records an Added undo entry, asks observers to close the window, and
            // posts status-bar text from resource 1530. The method then still runs the lines
            // below.
            if (isNew)
            {
                ApplicationModel.AddUndoObject(new UndoObject(new System.Collections.Generic.List<Object>(){channel}, Actions.Added));
                this.NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this);
                this.NotifyObservers(ApplicationModel.Actions.DISPLAY_IN_STATUSBAR, ResourceLanguageHandler.GetValue(1530));
                this.Close();
            }
            // After the first successful apply the window behaves as an editor: the button label
            // switches to resource 15 and later applies skip the undo and close steps.
            isNew = false;
            ApplyAddButton.Content = ResourceLanguageHandler.GetValue(15);
            this.NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);
            channel.IsSelected = true;
            return true;
        }

        /// <summary>
        /// The result is ignored; on failure the window stays open with the input as entered.
        /// </summary>
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            ApplyChanges();
        }

        /// <summary>
        /// Shows the Ethernet settings grid and hides the serial one.
        /// </summary>
        protected void ethernetClicked(Object o, RoutedEventArgs e)
        {
            ethernetGrid.Visibility = Visibility.Visible;
            serialGrid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shows the serial settings grid and hides the Ethernet one.
        /// </summary>
        protected void serialClicked(Object o, RoutedEventArgs e)
        {
            ethernetGrid.Visibility = Visibility.Hidden;
            serialGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closes without applying, telling observers first that the window is closing.
        /// </summary>
        private void close_click(object sender, RoutedEventArgs e)
        {
            NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this);
            this.Close();
        }

        private void manualTelegramsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            nrOfTelegramsTxtBox.IsEnabled = true;
        }

        /// <summary>
        /// Clearing the text makes ApplyChanges save an empty telegram count.
        /// </summary>
        private void manualTelegramsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            nrOfTelegramsTxtBox.IsEnabled = false;
            nrOfTelegramsTxtBox.Text = "";
        }

        /// <summary>
        /// Only this radio's handlers toggle the sub-code combo; the edit constructor enables the
        /// combo itself for codes 2 and 3.
        /// </summary>
        private void sndnkeAppResetRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            sndnkeComboBox.IsEnabled = true;
        }

        private void sndnkeAppResetRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            sndnkeComboBox.IsEnabled = false;
        }

        private void sndnkeManResetRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            manResetTextBox.IsEnabled = true;
        }

        private void sndnkeManResetRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            manResetTextBox.IsEnabled = false;
        }

        private void manresetRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            manResetTextBox.IsEnabled = true;
        }

        private void manresetRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            manResetTextBox.IsEnabled = false;
        }

        private void autoDisconnectCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            autoDisconnectTimeTextBox.IsEnabled = true;
        }

        /// <summary>
        /// Indeterminate is handled like unchecked, matching ApplyChanges, which treats only true
        /// as enabled.
        /// </summary>
        private void autoDisconnectCheckBox_Indeterminate(object sender, RoutedEventArgs e)
        {
            autoDisconnectTimeTextBox.IsEnabled = false;
        }

        private void autoDisconnectCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            autoDisconnectTimeTextBox.IsEnabled = false;
        }

        /// <summary>
        /// Closes only when ApplyChanges succeeds, so invalid input keeps the dialog open.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (ApplyChanges())
            {
                NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this);
                this.Close();
            }
        }

        /// <summary>
        /// F1 requests help for this window, and marking the event handled stops it routing
        /// further.
        /// </summary>
        private void DockableContent_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
                e.Handled = true;
            }
        }

        private void HelpButt_Click(object sender, RoutedEventArgs e)
        {
            NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
        }

        private void Go_To_IP(object sender, RoutedEventArgs e)
        {
            if (ipTxtBox.Text.Length > 0 && InputValidator.ValidateIPString(ipTxtBox.Text, false))
            {
                string weblinkAddress = @"http://" + ipTxtBox.Text;
                Process.Start(new ProcessStartInfo("explorer.exe", weblinkAddress) { UseShellExecute = true });
            }
        }

        private void TextBoxChannelName_TextChanged(object sender, TextChangedEventArgs e)
        {
            InputValidator.ValidateItemName(TextBoxChannelName.Text);
        }

        /// <summary>
        /// Keeps the IP and DNS boxes mutually exclusive: text in this box disables the DNS box,
        /// and clearing it enables the DNS box again. This also fires when the constructor fills
        /// the box.
        /// </summary>
        private void ipTxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ipTxtBox.Text.Length > 0)
            {
                dnsTxtBox.IsEnabled = false;
            }
            else
            {
                dnsTxtBox.IsEnabled = true;
            }
        }

        /// <summary>
        /// The mirror of the IP handler: text here disables the IP box, and clearing it enables the
        /// IP box again.
        /// </summary>
        private void dnsTxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (dnsTxtBox.Text.Length > 0)
            {
                ipTxtBox.IsEnabled = false;
            }
            else
            {
                ipTxtBox.IsEnabled = true;
            }
        }
    }
}
