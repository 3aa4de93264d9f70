/*
 * A WPF window that either imports a meter template into a device or exports one, depending on the
 * constructor flag, and removes the tab that isn't needed. Each button handler re-reads the
 * "ViewModel" resource and hands the work to it: loading, saving, showing and deleting templates,
 * creating group folders under the template path, and choosing that path. After an import it
 * notifies observers so the main view refreshes and the status bar shows the template.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Velnoza.Wpf.Localization;
using MbusOpcServerInterface.Interfaces;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Interaction logic for MeterTemplateWindow.xaml
    /// </summary>
    public partial class MeterTemplateWindow : MbusOpcServerInterface.Wpf.Controls.ObservableWindow
    {
        /// <summary>
        /// Taken from the window's "ViewModel" resource; handlers fetch it again before use.
        /// </summary>
        VmTemplateWindow viewModel;
        /// <summary>
        /// Help topic key sent with SHOW_HELP.
        /// </summary>
        string helpid = "HM_UI_Menus_Template";

        public MeterTemplateWindow(bool import, ChannelModel channel, GroupModel group, DeviceModel device)
        {//Constructor

            InitializeComponent();
            viewModel = this.FindResource("ViewModel") as VmTemplateWindow;
            // Init receives the device before the tabs are trimmed.
            viewModel.Init(channel, group, device, import);
            //Remove export or import, based on input.

            if (import == true)
                this.MainTab.Items.RemoveAt(1);
            else
            {
                // Export only, so device must be non-null on this path.
                viewModel.DevicePath = device.DeviceName;
                // Import removes index 1 and export removes index 0, so the first tab is import
                // and the second export.
                this.MainTab.Items.RemoveAt(0);
            }

        }//Method ended

        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {//Import.
            viewModel = this.FindResource("ViewModel") as VmTemplateWindow;
            viewModel.Import();
            this.NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW, null);
            // Resource text 1527 followed by the selected template; with none selected the
            // null-conditional yields null and only the text is shown.
            this.NotifyObservers(ApplicationModel.Actions.DISPLAY_IN_STATUSBAR, ResourceLanguageHandler.GetValue(1527) + viewModel.SelectedTemplate?.ToString());
        }//Method ended

        private void AddGroupButton_Click(object sender, RoutedEventArgs e)
        {//Create folder.
            try
            {//Create folder.
                // An existing folder is returned without error, so typing an existing group name
                // just selects it; invalid names throw into the catch below.
                DirectoryInfo dii = Directory.CreateDirectory(viewModel.PathTemplates + "\\" + this.NewGrupTextBox.Text);
                this.NewGrupTextBox.Clear();
                viewModel = this.FindResource("ViewModel") as VmTemplateWindow;
                viewModel.ListAllGroups();
                // First throws if the refreshed list has no group with this folder name, which
                // also ends in error message 252.
                viewModel.SelectedGroup = viewModel.Groups.Where(g => g.Name == dii.Name).First();
                this.GroupListBox.ScrollIntoView(viewModel.SelectedGroup);
                // Setting the list box selection matters because SaveNewTemplate reads the group
                // from it.
                this.GroupListBox.SelectedItem = viewModel.SelectedGroup;
            }
            catch
            {//Error Handler
                Dialogs.ShowError(ResourceLanguageHandler.GetValue(252));

            }//Catch ended
        }//Method ended

        private void SaveNewTemplate_Click(object sender, RoutedEventArgs e)
        {//Save logic for Template.
            // Null when no group is selected; passed on unchanged.
            DirectoryInfo di = this.GroupListBox.SelectedItem as DirectoryInfo;
            viewModel = this.FindResource("ViewModel") as VmTemplateWindow;
            viewModel.SaveNewTemplate(di);
        }//Method ended

        private void HelpButt_Click(object sender, RoutedEventArgs e)
        {//Help instance.
            this.NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
        }//Method ended

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {//Close.
            this.Close();
        }//Method ended

        private void ClosePopup_Click(object sender, RoutedEventArgs e)
        {//Closing the window.
            this.PopupTemplate.IsOpen = false;
        }//Method ended

        private void ShowButton_Click(object sender, RoutedEventArgs e)
        {//Open the popup window with the data for the selected template.
            // The row whose button was clicked becomes the selected template before the popup
            // shows its data.
            this.TemplateListBox.SelectedItem = ((FrameworkElement)sender).DataContext;
            this.PopupTemplate.IsOpen = true;
            viewModel = this.FindResource("ViewModel") as VmTemplateWindow;
            viewModel.ShowTemplateData();
        }//Method ended

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {//Delete Template
            this.TemplateListBox.SelectedItem = ((FrameworkElement)sender).DataContext;
            viewModel = this.FindResource("ViewModel") as VmTemplateWindow;
            viewModel.DeleteTemplate();
        }//Method ended

        private void ButtonSetTemplatePath_Click(object sender, RoutedEventArgs e)
        {
            try
            {//Browse folder logic.
                viewModel = this.FindResource("ViewModel") as VmTemplateWindow;
                System.Windows.Forms.FolderBrowserDialog fb = new System.Windows.Forms.FolderBrowserDialog()
                {
                    Description = ResourceLanguageHandler.GetValue(1231),
                    SelectedPath = viewModel.PathTemplates,
                    ShowNewFolderButton = false
                };
                // Cancel leaves the path and group list as they were.
                if (fb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Stored in registry settings as well as the view model, then groups are
                    // re-listed from the new folder.
                    RegistrySettings.Instance.PathTemplates = fb.SelectedPath;
                    viewModel.PathTemplates = fb.SelectedPath;
                    viewModel.ListAllGroups();
                }
            }
            catch (Exception exc)
            {//Error Handling
                ErrorHandling.HandleException(exc);
            }//Catch ended
        }//Method ended
    }//Class ended
}
