/*
 * Shows the M-Bus root settings of the current server in a window and writes edits back to them.
 * load copies the strings held by ApplicationModel.MainContainer.Root into the text boxes, check
 * boxes and radio buttons. ApplyChanges validates the fields and, only if all pass, writes them
 * back into that same root object and sets ApplicationModel.IsModified. The Apply, OK and close
 * buttons and the F1 key talk to the rest of the program through NotifyObservers. The Checked and
 * Unchecked handlers enable or disable the inputs that belong to each option.
 */
namespace MbusOpcServerInterface
{
    #region

    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using MbusOpcServerInterface.ViewModels;
    using MbusOpcServerInterface.Wpf.Controls;
    using Velnoza.Wpf.Localization;

    #endregion

    /// <summary>
    /// Interaction logic for RootPropWin.xaml
    /// </summary>
    public partial class RootPropWin : ObservableWindow
    {
        #region Fields

        /// <summary>
        /// View model used as DataContext; its CanEdit comes from the constructor argument, which
        /// is separate from this window's own CanEdit property.
        /// </summary>
        private VmRootPropWin viewModel;

        /// <summary>
        /// Root object for current server
        /// </summary>
        private RootModel _root;

        /// <summary>
        /// Help id
        /// </summary>
        private string helpid = "hm_ui_root_properties";        

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the RootPropWin class.
        /// </summary>
        public RootPropWin(bool canEdit)
        {
            // Set up viewmodel
            this.viewModel = new VmRootPropWin() { CanEdit = canEdit, };

            // Must come before load, because load writes to the named controls that
            // InitializeComponent creates.
            this.InitializeComponent();

            load();
            this.Title = ResourceLanguageHandler.GetValue(651);

            // DataContext is set last, after the controls already hold the values from the root.
            this.DataContext = this.viewModel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether can edit.
        /// </summary>
        public bool CanEdit { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// loads list of properties from the system
        /// </summary>
        public void load()
        {
            // Keeps a reference to the shared root object, so ApplyChanges later writes directly
            // into the live model.
            this._root = ApplicationModel.MainContainer.Root;

            this.liveTimeTxtBox.Text = this._root.CacheLiveTime;

            // An empty NrOfTelegrams means the telegram count is not set by hand, so the box
            // starts disabled and unticked; any other value ticks the box and shows it.
            if (this._root.NrOfTelegrams == "")
            {
                this.nrOfTelegramsTxtBox.IsEnabled = false;
                this.manualTelegramsCheckBox.IsChecked = false;
            }
            else
            {
                this.nrOfTelegramsTxtBox.IsEnabled = true;
                this.manualTelegramsCheckBox.IsChecked = true;
                this.nrOfTelegramsTxtBox.Text = this._root.NrOfTelegrams;
            }

            // Both option inputs start disabled; only the InitRead cases below that use them turn
            // them on again.
            this.sndnkeComboBox.IsEnabled = false;
            this.manResetTextBox.IsEnabled = false;
            // InitRead holds a code from "0" to "6", and each code selects one radio button. For
            // any other value, load checks no radio button.
            switch (this._root.InitRead)
            {
                case "0":
                    this.noInitRadioButton.IsChecked = true;
                    break;
                case "1":
                    this.sndnkeRadioButton.IsChecked = true;
                    break;
                case "2":
                    this.appresetRadioButton.IsChecked = true;
                    this.sndnkeComboBox.IsEnabled = true;
                    try
                    {
                        // The combo index is SubCode plus one, so SubCode "3" selects index 4.
                        // Index 0 is left for the case of no usable sub code.
                        this.sndnkeComboBox.SelectedIndex = int.Parse(this._root.SubCode) + 1;
                    }
                    catch
                    {
                        // Reached when SubCode is empty, null or not a number, because int.Parse
                        // throws; this selects the first entry.
                        this.sndnkeComboBox.SelectedIndex = 0;
                    }

                    break;
                case "3":
                    this.sndnkeAppResetRadioButton.IsChecked = true;
                    this.sndnkeComboBox.IsEnabled = true;
                    try
                    {
                        this.sndnkeComboBox.SelectedIndex = int.Parse(this._root.SubCode) + 1;
                    }
                    catch
                    {
                        this.sndnkeComboBox.SelectedIndex = 0;
                    }

                    break;
                case "4":
                    this.manresetRadioButton.IsChecked = true;
                    this.manResetTextBox.IsEnabled = true;
                    // Codes "4" and "5" use the hex text in InitSpecial instead of a sub code.
                    this.manResetTextBox.Text = this._root.InitSpecial;
                    break;
                case "5":
                    this.sndnkeManResetRadioButton.IsChecked = true;
                    this.manResetTextBox.IsEnabled = true;
                    this.manResetTextBox.Text = this._root.InitSpecial;
                    break;
                case "6":
                    this.slaveselectsndnkeRadioButton.IsChecked = true;
                    break;
            }

            this.retriesTxtBox.Text = this._root.Retries;
            this.timeOutTxtBox.Text = this._root.Timeout;
            this.delayTxtBox.Text = this._root.Delay;
            this.restartTxtBox.Text = this._root.RestartTime;
            this.autoDisconnectTimeTextBox.Text = this._root.AutoDisconnectTime;
            // Only the exact string "0" unticks the box; an empty or any other value counts as
            // enabled.
            if (this._root.AutoDisconnect == "0")
            {
                this.autoDisconnectCheckBox.IsChecked = false;
            }
            else
            {
                this.autoDisconnectCheckBox.IsChecked = true;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Check if inf fields contains valid numbers.
        /// </summary>
        /// <returns></returns>
        bool validateInputFields()
        {
            // The hex string is checked only when one of the two manual reset options is selected,
            // so stale text in the disabled box does not block saving.
            if (this.sndnkeManResetRadioButton.IsChecked.Value || this.manresetRadioButton.IsChecked.Value)
            {
                if (!InputValidator.ValidateHexString(this.manResetTextBox.Text, false))
                {
                    return false;
                }
            }

            // All six numeric boxes must pass ValidateInt. The telegram count box is included even
            // when it is disabled.
            if (InputValidator.ValidateInt(this.liveTimeTxtBox.Text) &&
                InputValidator.ValidateInt(this.nrOfTelegramsTxtBox.Text) &&
                InputValidator.ValidateInt(this.retriesTxtBox.Text) &&
                InputValidator.ValidateInt(this.delayTxtBox.Text) &&
                InputValidator.ValidateInt(this.timeOutTxtBox.Text) &&
                InputValidator.ValidateInt(this.restartTxtBox.Text))
            {
                return true;
            }

            return false;

        }

        string getSubCodeString()
        {
            int subcodeInt;
            // Reads the number from the selected item's displayed content rather than from its
            // index. A non-numeric entry gives "", which load turns back into index 0. If nothing
            // is selected, the cast result is null and this line throws; the catch blocks in
            // ApplyChanges turn that into "".
            if (! int.TryParse((this.sndnkeComboBox.SelectedItem as ComboBoxItem).Content.ToString(), out subcodeInt))
            {
                return "";
            }
            return subcodeInt.ToString();
        }


        /// <summary>
        /// Returns false and leaves the root untouched when validation fails; otherwise it writes
        /// every field and returns true.
        /// </summary>
        private bool ApplyChanges()
        {
            if (!validateInputFields())
            {
                return false;
            }
            // The model is marked modified as soon as validation passes, before any value is
            // compared or written.
            ApplicationModel.IsModified = true;
            this._root.CacheLiveTime = this.liveTimeTxtBox.Text;
            this._root.NrOfTelegrams = this.nrOfTelegramsTxtBox.Text;
            // Each radio button is tested in turn, and the first checked one decides the InitRead
            // code. SubCode is written only for codes "2" and "3", and InitSpecial only for "4"
            // and "5", so the other codes keep their earlier values.
            if (this.noInitRadioButton.IsChecked.Value)
            {
                this._root.InitRead = "0";
            }
            else if (this.sndnkeRadioButton.IsChecked.Value)
            {
                this._root.InitRead = "1";
            }
            else if (this.appresetRadioButton.IsChecked.Value)
            {
                this._root.InitRead = "2";
                try
                {
                    this._root.SubCode = getSubCodeString();
                }
                catch
                {
                    this._root.SubCode = "";
                }
            }
            else if (this.sndnkeAppResetRadioButton.IsChecked.Value)
            {
                this._root.InitRead = "3";
                try
                {
                    this._root.SubCode = getSubCodeString();
                }
                catch
                {
                    this._root.SubCode = "";
                }
            }
            else if (this.manresetRadioButton.IsChecked.Value)
            {
                this._root.InitRead = "4";
                this._root.InitSpecial = this.manResetTextBox.Text;
            }
            else if (this.sndnkeManResetRadioButton.IsChecked.Value)
            {
                this._root.InitRead = "5";
                this._root.InitSpecial = this.manResetTextBox.Text;
            }
            else if (this.slaveselectsndnkeRadioButton.IsChecked.Value)
            {
                this._root.InitRead = "6";
            }
            else
            {
                // If no radio button is checked, InitRead is written as an empty string.
                this._root.InitRead = "";
            }

            this._root.Retries = this.retriesTxtBox.Text;
            this._root.Timeout = this.timeOutTxtBox.Text;
            this._root.Delay = this.delayTxtBox.Text;
            this._root.RestartTime = this.restartTxtBox.Text;
            if (this.autoDisconnectCheckBox.IsChecked == true)
            {
                this._root.AutoDisconnect = "1";
            }
            else
            {
                this._root.AutoDisconnect = "0";
            }

            this._root.AutoDisconnectTime = this.autoDisconnectTimeTextBox.Text;

            return true;
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // The result is ignored, so on invalid input nothing is saved, no message appears and
            // the window stays open.
            this.ApplyChanges();
        }

        private void manualTelegramsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.nrOfTelegramsTxtBox.IsEnabled = true;
        }

        private void manualTelegramsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.nrOfTelegramsTxtBox.IsEnabled = false;
            // Clearing the text makes ApplyChanges store an empty NrOfTelegrams, which load reads
            // as "not set by hand".
            this.nrOfTelegramsTxtBox.Text = "";
        }


        private void sndnkeAppResetRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.sndnkeComboBox.IsEnabled = true;
        }

        /// <summary>
        /// Turn off sndkcombobox if radiobutton is unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sndnkeAppResetRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.sndnkeComboBox.IsEnabled = false;
        }

        private void sndnkeManResetRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.manResetTextBox.IsEnabled = true;
        }

        private void sndnkeManResetRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.manResetTextBox.IsEnabled = false;
        }

        private void manresetRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.manResetTextBox.IsEnabled = true;
        }

        private void manresetRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.manResetTextBox.IsEnabled = false;
        }

        private void autoDisconnectCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.autoDisconnectTimeTextBox.IsEnabled = true;
        }

        private void autoDisconnectCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.autoDisconnectTimeTextBox.IsEnabled = false;
        }

        /// <summary>
        /// OK button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // The window closes only after a successful apply; with invalid input it stays open
            // with the user's edits.
            if (this.ApplyChanges())
            {
                // Observers are told about the close before Close runs, while the window is still
                // valid.
                this.NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this);
                this.Close();
            }
        }

        /// <summary>
        /// Closes without calling ApplyChanges, so unapplied edits are dropped. Values already
        /// saved with Apply stay in the root.
        /// </summary>
        private void close_click(object sender, RoutedEventArgs e)
        {
            this.NotifyObservers(ApplicationModel.Actions.CLOSE_WINDOW, this);
            this.Close();
        }

        private void DockableContent_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 shows the same help topic as the help button. Setting Handled stops the key from
            // bubbling further.
            if (e.Key == Key.F1)
            {
                this.NotifyObservers(ApplicationModel.Actions.SHOW_HELP, this.helpid);
                e.Handled = true;
            }
        }

        /// <summary>
        /// open help
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelpButt_Click(object sender, RoutedEventArgs e)
        {
            // Sends the helpid string, so observers can open this window's help topic.
            this.NotifyObservers(ApplicationModel.Actions.SHOW_HELP, this.helpid);
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        #endregion
    }
}
