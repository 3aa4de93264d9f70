/*
 * Shows and edits the settings of one group within a channel: a cache live time, a telegram count,
 * an init-read mode, retries, timeout, delay and restart time, each displayed next to the group's
 * default value. One constructor prepares a new group in Add mode and the other loads an existing
 * group, optionally read-only through the view model. Apply, Add and OK all go through
 * ApplyChanges, which validates the text boxes, renames the group inside its channel when needed,
 * and writes every field back as a string. Closing, help, view refresh and status-bar text are
 * requested from observers through NotifyObservers.
 */
namespace MbusOpcServerInterface
{
    using System;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Controls;
    using MbusOpcServerInterface.Wpf.Controls;
    using MbusOpcServerInterface.ViewModels;
    using System.Collections.Generic;
    using Velnoza.Wpf.Localization;
    using MbusOpcServerInterface.Helpers;

    /// <summary>
    /// Interaction logic for GroupPropWin.xaml
    /// </summary>
    public partial class GroupPropWin : ObservableWindow
    {
        /// <summary>
        /// Bound as the DataContext at the end of each constructor; its CanEdit flag is what
        /// separates the editable and read-only forms of the window.
        /// </summary>
        VmGroupPropWin viewModel;

        /// <summary>
        /// Help topic key sent with SHOW_HELP from both the F1 key handler and the help button.
        /// </summary>
        string helpid = "hm_ui_group_properties";
        private GroupModel _group = null;
        /// <summary>
        /// True only while a new group has not been added yet; ApplyChanges uses it to record an
        /// undo entry and close the window on the first successful Add.
        /// </summary>
        private bool isNew = false;

        /// <summary>
        /// Builds a new group in the given channel, proposes a free name and starts in Add mode,
        /// with the OK button hidden and Add as the default button.
        /// </summary>
        public GroupPropWin(string channelName)
        {
            viewModel = new VmGroupPropWin();
            viewModel.CanEdit = true;
            InitializeComponent();

            _group = new GroupModel();
            _group.ChannelName = channelName;
            // The proposed name is built from a localized base name passed through MakeProperName,
            // then handed to GetNextFreeName so it differs from names already in use.
            TextBoxGroupName.Text = _group.GetNextFreeName(CsvHelper.MakeProperName(ResourceLanguageHandler.GetValue(590)));
            TextBoxChannelName.Text = channelName;
            Title = ResourceLanguageHandler.GetValue(590);
            ApplyAddButton.Content = ResourceLanguageHandler.GetValue(500);
            isNew = true;
            OkButton.Visibility = Visibility.Collapsed;
            ApplyAddButton.IsDefault = true;


            LiveTimeDefault.Content = "(" + _group.ChacheLiveTimeDefault + ")";
            NrTelegramsDefault.Content = "(" + _group.NrOfTelegramsDefault + ")";
            // A new group starts on the "use default" init option, which ApplyChanges saves as an
            // empty InitRead.
            InitReadDefault.IsChecked = true;
            InitReadDefault.Content = ResourceLanguageHandler.GetValue(532);
            // The label shows which init mode the default stands for; this switch maps the same
            // codes 0 to 6 as the radio buttons, and the identical switch in the other constructor
            // has to be kept in step with it.
            switch (_group.InitReadDefault)
            {
                case "0":
                    InitReadDefault.Content += " (No Init)";
                    break;
                case "1":
                    InitReadDefault.Content += " (SND__NKE)";
                    break;
                case "2":
                    InitReadDefault.Content += " (App reset[" + _group.SubCodeDefault + "])";
                    break;
                case "3":
                    InitReadDefault.Content += " (SND__NKE + App reset[" + _group.SubCodeDefault + "])";
                    break;
                case "4":
                    InitReadDefault.Content += " (Man reset[" + _group.InitSpecialDefault + "])";
                    break;
                case "5":
                    InitReadDefault.Content += " (SND__NKE + Man reset[" + _group.InitSpecialDefault + "])";
                    break;
                case "6":
                    InitReadDefault.Content += " (Slave Select + SND__NKE)";
                    break;
                default:
                    InitReadDefault.Content += "";
                    break;
            }
            RetriesDefault.Content = "(" + _group.RetriesDefault + ")";
            TimeoutDefault.Content = "(" + _group.TimeoutDefault + ")";
            DelayDefault.Content = "(" + _group.DelayDefault + ")";
            RestartTimeDefault.Content = "(" + _group.RestartTimeDefault + ")";


            DataContext = viewModel;
        }

        /// <summary>
        /// Loads an existing group into the controls; canEdit sets whether the view model allows
        /// editing.
        /// </summary>
        public GroupPropWin(GroupModel _group, bool canEdit)
        {
            viewModel = new VmGroupPropWin();
            viewModel.CanEdit = canEdit;

            this._group = _group;
            InitializeComponent();
            this.Title = _group.GroupName;
            TextBoxChannelName.Text = _group.ChannelName;
            TextBoxGroupName.Text = _group.GroupName;
            TextBoxDescriptionName.Text = _group.Description;

            liveTimeTxtBox.Text = _group.CacheLiveTime;
            // An empty NrOfTelegrams means no manual count, so the box stays disabled and the
            // checkbox unchecked, and saving writes the empty text back.
            if (_group.NrOfTelegrams == "")
            {
                nrOfTelegramsTxtBox.IsEnabled = false;
                manualTelegramsCheckBox.IsChecked = false;
            }
            else
            {
                nrOfTelegramsTxtBox.IsEnabled = true;
                manualTelegramsCheckBox.IsChecked = true;
                nrOfTelegramsTxtBox.Text = _group.NrOfTelegrams;
            }

            // Both dependent inputs start disabled, and the switch enables only the one its init
            // mode needs.
            sndnkeComboBox.IsEnabled = false;
            manResetTextBox.IsEnabled = false;

            switch (_group.InitRead)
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
                        // The combo box keeps index 0 for the fallback entry, so a stored SubCode
                        // of "3" selects index 4; a SubCode that fails to parse, an empty one for
                        // example, selects index 0 instead.
                        sndnkeComboBox.SelectedIndex = int.Parse(_group.SubCode) + 1;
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
                        sndnkeComboBox.SelectedIndex = int.Parse(_group.SubCode) + 1;
                    }
                    catch
                    {
                        sndnkeComboBox.SelectedIndex = 0;
                    }
                    break;
                case "4":
                    manresetRadioButton.IsChecked = true;
                    manResetTextBox.IsEnabled = true;
                    manResetTextBox.Text = _group.InitSpecial;
                    break;
                case "5":
                    sndnkeManResetRadioButton.IsChecked = true;
                    manResetTextBox.IsEnabled = true;
                    manResetTextBox.Text = _group.InitSpecial;
                    break;
                case "6":
                    slaveselectsndnkeRadioButton.IsChecked = true;
                    break;
                default:
                    // Any InitRead outside "0" to "6", an empty one included, is shown as "use
                    // default".
                    InitReadDefault.IsChecked = true;
                    break;
            }


            retriesTxtBox.Text = _group.Retries;
            timeOutTxtBox.Text = _group.Timeout;
            delayTxtBox.Text = _group.Delay;
            restartTxtBox.Text = _group.RestartTime;

            LiveTimeDefault.Content = "(" + _group.ChacheLiveTimeDefault + ")";
            NrTelegramsDefault.Content = "(" + _group.NrOfTelegramsDefault + ")";
            InitReadDefault.Content = ResourceLanguageHandler.GetValue(532);
            switch (_group.InitReadDefault)
            {
                case "0":
                    InitReadDefault.Content += " (No Init)";
                    break;
                case "1":
                    InitReadDefault.Content += " (SND__NKE)";
                    break;
                case "2":
                    InitReadDefault.Content += " (App reset[" + _group.SubCodeDefault + "])";
                    break;
                case "3":
                    InitReadDefault.Content += " (SND__NKE + App reset[" + _group.SubCodeDefault + "])";
                    break;
                case "4":
                    InitReadDefault.Content += " (Man reset[" + _group.InitSpecialDefault + "])";
                    break;
                case "5":
                    InitReadDefault.Content += " (SND__NKE + Man reset[" + _group.InitSpecialDefault + "])";
                    break;
                case "6":
                    InitReadDefault.Content += " (Slave Select + SND__NKE)";
                    break;
                default:
                    InitReadDefault.Content += "";
                    break;
            }
            RetriesDefault.Content = "(" + _group.RetriesDefault + ")";
            TimeoutDefault.Content = "(" + _group.TimeoutDefault + ")";
            DelayDefault.Content = "(" + _group.DelayDefault + ")";
            RestartTimeDefault.Content = "(" + _group.RestartTimeDefault + ")";

            DataContext = viewModel;
        }

        /// <summary>
        /// Returns false if any check fails, and shows no message of its own. The hex check on the
        /// reset text runs only when a manual-reset mode is selected, while the integer checks run
        /// on every numeric box, including the telegram count when it is disabled.
        /// </summary>
        private bool validateInputFields()
        {
            //validate input
            if (sndnkeManResetRadioButton.IsChecked.Value || manresetRadioButton.IsChecked.Value)
            {
                if (!InputValidator.ValidateHexString(manResetTextBox.Text, false)) { return false; }
            }

            if(InputValidator.ValidateInt(liveTimeTxtBox.Text) 
                && InputValidator.ValidateInt(nrOfTelegramsTxtBox.Text)
                && InputValidator.ValidateInt(retriesTxtBox.Text)
                && InputValidator.ValidateInt(delayTxtBox.Text)
                && InputValidator.ValidateInt(timeOutTxtBox.Text)
                && InputValidator.ValidateInt(restartTxtBox.Text)
                && InputValidator.ValidateItemName(TextBoxGroupName.Text))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the form into the group and returns true, or returns false with the group
        /// unchanged when validation fails or the new name is rejected.
        /// </summary>
        private bool ApplyChanges()
        {
            if (!validateInputFields()) { return false; }
            ApplicationModel.IsModified = true;

            // A rename takes the group out of its channel under the old name and adds it back
            // under the trimmed new name. The duplicate check uses the untrimmed text, and both
            // operands of the non-short-circuit | run, so ContainsGroup is called even for an
            // empty name.
            if (_group.GroupName != TextBoxGroupName.Text)
            {
                bool exists = ApplicationModel.MainContainer.Root.GetChannel(_group.ChannelName).ContainsGroup(TextBoxGroupName.Text);
                if (TextBoxGroupName.Text == "" | exists)
                {
                    if (exists)
                    {
                        Dialogs.ShowError(ResourceLanguageHandler.GetValue(484) + " " + TextBoxGroupName.Text + " " + ResourceLanguageHandler.GetValue(481));
                    }
                    else
                    {
                        Dialogs.ShowError(ResourceLanguageHandler.GetValue(482));
                    }
                    return false;
                }
                ApplicationModel.MainContainer.Root.GetChannel(_group.ChannelName).RemoveGroup(_group.GroupName);
                _group.GroupName = TextBoxGroupName.Text.Trim();
                ApplicationModel.MainContainer.Root.GetChannel(_group.ChannelName).Groups.Add(_group);
            }

            // The rename above has already used the old ChannelName, and only now is the channel
            // text box copied in.
            _group.ChannelName = TextBoxChannelName.Text;
            _group.Description = TextBoxDescriptionName.Text;
            _group.CacheLiveTime = liveTimeTxtBox.Text;
            _group.NrOfTelegrams = nrOfTelegramsTxtBox.Text;
            // The checked radio button gives the InitRead code; when none of the seven is checked,
            // the "use default" option is in effect and the code is saved empty.
            if (noInitRadioButton.IsChecked == true) { _group.InitRead = "0"; }
            else if (sndnkeRadioButton.IsChecked == true) { _group.InitRead = "1"; }
            else if (appresetRadioButton.IsChecked == true)
            {
                _group.InitRead = "2";
                try
                {
                    // A failure while reading the selected combo item, such as no selection,
                    // stores an empty SubCode.
                    _group.SubCode = getSubCodeString();
                }
                catch
                {
                    _group.SubCode = "";
                }
            }
            else if (sndnkeAppResetRadioButton.IsChecked == true) 
            {
                _group.InitRead = "3";
                try
                {
                    _group.SubCode = getSubCodeString();
                }
                catch
                {
                    _group.SubCode = "";
                }
            }
            else if (manresetRadioButton.IsChecked == true)
            {
                _group.InitRead = "4";
                _group.InitSpecial = manResetTextBox.Text;
            }
            else if (sndnkeManResetRadioButton.IsChecked == true) 
            {
                _group.InitRead = "5";
                _group.InitSpecial = manResetTextBox.Text;
            }
            else if (slaveselectsndnkeRadioButton.IsChecked == true) { _group.InitRead = "6"; }
            else { _group.InitRead = ""; }
            _group.Retries = retriesTxtBox.Text;
            _group.Timeout = timeOutTxtBox.Text;
            _group.Delay = delayTxtBox.Text;
            _group.RestartTime = restartTxtBox.Text;


            // The first Add records an undo entry, asks observers to close the window, posts a
            // status message and closes; the remaining steps below still run on the closed window.
            if (isNew)
            {
                ApplicationModel.AddUndoObject(new UndoObject(new List<object>() { _group}, Actions.Added)); //Undo changes
                NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this);
                NotifyObservers(ApplicationModel.Actions.DISPLAY_IN_STATUSBAR, ResourceLanguageHandler.GetValue(1531));
                Close();
            }

            // From here on the window is in Apply mode, so the button text switches to its Apply
            // resource.
            isNew = false;
            ApplyAddButton.Content = ResourceLanguageHandler.GetValue(15);

            NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);//updateview
            
            // Marks the group as selected after observers have been asked to refresh the view.
            _group.IsSelected = true;
            return true;
        }

        /// <summary>
        /// The result is ignored because ApplyChanges has already shown any error and the window
        /// stays open either way.
        /// </summary>
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            ApplyChanges();
        }

        /// <summary>
        /// Parses the selected item's text; text that is not an integer gives "", and a number such
        /// as "07" comes back normalized as "7".
        /// </summary>
        private string getSubCodeString()
        {
            int _subcode = 0;
            if (!int.TryParse(((ComboBoxItem)sndnkeComboBox.SelectedItem).Content.ToString(), out _subcode))
            {
                return "";
            }
            else
            {
                return _subcode.ToString();
            }
        }

        /// <summary>
        /// Discards unsaved edits; the group was only changed by earlier Apply clicks.
        /// </summary>
        private void close_click(object sender, RoutedEventArgs e)
        {
            NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this);
            Close();
        }

        private void manualTelegramsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            nrOfTelegramsTxtBox.IsEnabled = true;
        }

        /// <summary>
        /// Clearing the text as well means an unchecked box saves an empty NrOfTelegrams, which the
        /// loading constructor reads back as "no manual count".
        /// </summary>
        private void manualTelegramsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            nrOfTelegramsTxtBox.IsEnabled = false;
            nrOfTelegramsTxtBox.Text = "";
        }

        /// <summary>
        /// Only the app-reset mode that includes SND__NKE turns the sub-code combo box on and off
        /// here.
        /// </summary>
        private void sndnkeAppResetRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            sndnkeComboBox.IsEnabled = true;
        }

        private void sndnkeAppResetRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            sndnkeComboBox.IsEnabled = false;
        }

        /// <summary>
        /// Both manual-reset modes switch the reset text box on and off, matching the hex check in
        /// validateInputFields.
        /// </summary>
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

        /// <summary>
        /// OK is visible only for existing groups, and it closes the window only when ApplyChanges
        /// succeeds, so invalid input keeps it open.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {

            if (ApplyChanges()) { NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this); Close(); }

        }

        /// <summary>
        /// Marking F1 as handled keeps the key from reaching other handlers after the help request
        /// has been sent.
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

        private void TextBoxGroupName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The validator's return value is ignored here, so any effect while typing comes from
            // ValidateItemName itself.
            InputValidator.ValidateItemName(TextBoxGroupName.Text);
        }
    }
}
