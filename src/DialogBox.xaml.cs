/*
 * Shows a message window with one icon and a set of buttons chosen by DialogType, and reports
 * which button closed it. The constructor hides the buttons that don't apply and loads the
 * matching icon. The caller then sets Message, shows the window and reads Result afterwards. Each
 * click handler stores its MessageBoxResult in r and closes the window, so Result only means
 * something once the window has closed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Velnoza.Wpf.Localization;

namespace MbusOpcServerInterface 
{
    /// <summary>
    /// Interaction logic for DialogBox.xaml
    /// </summary>
    public partial class DialogBox : Window
    {
        private Label TextLabel = new Label();
        /// <summary>
        /// Starts as Cancel, so a window closed without any button click (for example from the
        /// title bar) reports Cancel.
        /// </summary>
        private MessageBoxResult r = MessageBoxResult.Cancel;
        /// <summary>
        /// Picks the icon and the visible buttons. The two question types differ only in whether
        /// the Cancel button stays visible.
        /// </summary>
        public enum DialogType
        {
            ErrorDialog,
            YesNoDialog,
            InformationDialog,
            WarningDialog,
            YesNoCancelDialog,
        };


        /// <summary>
        /// InitializeComponent must run first, because every case uses the named controls it
        /// creates. Each case gives the window icon and the in-window image the same picture, then
        /// hides the buttons the type doesn't use.
        /// </summary>
        public DialogBox(DialogType type)
        {
            this.InitializeComponent();
            switch (type)
            {
                case DialogType.ErrorDialog:
                    // Only the error case sets Title here; the other types keep whatever title the
                    // window already has.
                    Title =ResourceLanguageHandler.GetValue(400);
                    this.Icon = new ImageSourceConverter().ConvertFromString(@"pack://application:,,,/GarvoLio;component/Images/CustomDialogStop.png") as ImageSource;
                    this.image.Source = new ImageSourceConverter().ConvertFromString(@"pack://application:,,,/GarvoLio;component/Images/CustomDialogStop.png") as ImageSource;
                    this.cancelButton.Visibility = Visibility.Hidden;
                    this.yesButton.Visibility = Visibility.Hidden;
                    this.noButton.Visibility = Visibility.Hidden;
                    // With IsCancel set, Escape activates OK, so for the single-button types
                    // Escape yields OK rather than the initial Cancel.
                    this.okButton.IsCancel = true;
                    break;
                case DialogType.YesNoDialog:
                    this.yesButton.Focus();
                    this.Icon = new ImageSourceConverter().ConvertFromString(@"pack://application:,,,/GarvoLio;component/Images/CustomDialogQuestion.png") as ImageSource;
                    this.image.Source = new ImageSourceConverter().ConvertFromString(@"pack://application:,,,/GarvoLio;component/Images/CustomDialogQuestion.png") as ImageSource;
                    this.cancelButton.Visibility = Visibility.Hidden;
                    this.okButton.Visibility = Visibility.Hidden;
                    break;
                case DialogType.InformationDialog:
                    this.okButton.Focus();
                    this.Icon = new ImageSourceConverter().ConvertFromString(@"pack://application:,,,/GarvoLio;component/Images/CustomDialogInformation.png") as ImageSource;
                    this.image.Source = new ImageSourceConverter().ConvertFromString(@"pack://application:,,,/GarvoLio;component/Images/CustomDialogInformation.png") as ImageSource;
                    this.cancelButton.Visibility = Visibility.Hidden;
                    this.yesButton.Visibility = Visibility.Hidden;
                    this.noButton.Visibility = Visibility.Hidden;
                    this.okButton.IsCancel = true;
                    break;
                case DialogType.WarningDialog:
                    this.okButton.Focus();
                    this.Icon = new ImageSourceConverter().ConvertFromString(@"pack://application:,,,/GarvoLio;component/Images/CustomDialogWarning.png") as ImageSource;
                    this.image.Source = new ImageSourceConverter().ConvertFromString(@"pack://application:,,,/GarvoLio;component/Images/CustomDialogWarning.png") as ImageSource;
                    this.cancelButton.Visibility = Visibility.Hidden;
                    this.yesButton.Visibility = Visibility.Hidden;
                    this.noButton.Visibility = Visibility.Hidden;
                    this.okButton.IsCancel = true;
                    break;
                // Only OK is hidden here, so Yes, No and Cancel all stay available.
                case DialogType.YesNoCancelDialog:
                    this.yesButton.Focus();
                    this.Icon = new ImageSourceConverter().ConvertFromString(@"pack://application:,,,/GarvoLio;component/Images/CustomDialogQuestion.png") as ImageSource;
                    this.image.Source = new ImageSourceConverter().ConvertFromString(@"pack://application:,,,/GarvoLio;component/Images/CustomDialogQuestion.png") as ImageSource;
                    this.okButton.Visibility = Visibility.Hidden;
                    break;
            }
        }


        /// <summary>
        /// The setter grows the window for long text. A message of 41 or more characters adds 20 to
        /// Width and 20 to Height. The growth applies on every such assignment, so setting two long
        /// messages in turn adds 40 in total.
        /// </summary>
        public string Message
        {
            set
            {
                this.messageLabel.Text = value;
                if (this.messageLabel.Text != null)
                {
                    if (this.messageLabel.Text.Length > 40)
                    {
                        this.Width += 20;
                        this.Height += 20;
                    }
                }
            }

            get
            {
                return this.messageLabel.Text;
            }
        }

        /// <summary>
        /// Read-only; it returns the value the last button handler stored, or Cancel if no button
        /// was clicked.
        /// </summary>
        public MessageBoxResult Result
        {
            get
            {
                return r;
            }
        }

        /// <summary>
        /// The four handlers differ only in the value they store before closing.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            r = MessageBoxResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            r = MessageBoxResult.Cancel;
            Close();
        }

        private void noButton_Click(object sender, RoutedEventArgs e)
        {
            r = MessageBoxResult.No;
            Close();
        }

        private void yesButton_Click(object sender, RoutedEventArgs e)
        {
            r = MessageBoxResult.Yes;
            Close();
        }

    }
}
