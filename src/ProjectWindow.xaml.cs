/*
 * Shows project details through a VmProjectWindow set as the data context. The change-version
 * button opens a modal dialog owned by the main window and refreshes the view model once it
 * closes.
 */
using System.Windows;
using MbusOpcServerInterface.ViewModels;
using MbusOpcServerInterface.Helpers;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Interaction logic for ProjectWindow.xaml
    /// </summary>
    public partial class ProjectWindow : Window
    {
        VmProjectWindow viewModel = null;
        public ProjectWindow()
        {
            InitializeComponent();
            viewModel = new VmProjectWindow();
            this.DataContext = viewModel;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        
        private void ChangeVersion_Click(object sender, RoutedEventArgs e)
        {
            var project = ApplicationModel.MainProject;
            ChangeVersionWin win = new ChangeVersionWin(project);
            win.Owner = ApplicationModel.MainWindowHandle;
            win.ShowDialog();

            // ShowDialog blocks until the dialog closes, so Update re-reads the project after any
            // version change has been made.
            viewModel.Update();
        }

        
    }
}
