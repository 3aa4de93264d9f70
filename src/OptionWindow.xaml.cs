/*
 * Shows the options dialog, bound to a new VmOptionWindow. OK saves the settings and then
 * refreshes the tag window's quick-write status. The window closes only if both steps succeed;
 * otherwise it shows the error and stays open. The close button shuts the window without calling
 * SaveSettings.
 */
using System.Windows;
using System.Windows.Forms;
using Microsoft.Win32;
using MbusOpcServerInterface.ViewModels;
using Binding = System.Windows.Data.Binding;
using MessageBox = System.Windows.MessageBox;


namespace MbusOpcServerInterface
{
    /// <summary>
    /// Interaction logic for OptionWindow.xaml
    /// </summary>
    public partial class OptionWindow : Window
    {
        VmOptionWindow ViewModel;
        public VmMainWindow mainViewModel { get; private set; }

        public OptionWindow()
        {
            InitializeComponent();
            DataContext = ViewModel = new VmOptionWindow();
            
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If saving or the tag window update throws, the window stays open and the error
                // is shown.
                ViewModel.SaveSettings();

                // This call is reached only after SaveSettings has returned without throwing.
                TagWindow.Instance.UpdateQuickWriteStatus();
            }
            catch (System.Exception ex)
            {
                Dialogs.ShowError(Velnoza.Wpf.Localization.ResourceLanguageHandler.GetValue(400) + " " + ex.Message);
                return;
            }
            Close();
        }
    }
}
