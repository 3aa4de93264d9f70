/*
 * Shows a localized project properties panel bound to a VmProjectWindow view model; it relabels
 * itself when the language changes and asks observers to show help when F1 is pressed.
 */
using MbusOpcServerInterface.Wpf.Controls;
using System.Windows.Input;

namespace MbusOpcServerInterface
{
    public partial class ProjectProperties : ObservableUserControl, MbusOpcServerInterface.Views.IDockPanelControl
    {

        /// <summary>
        /// Created once in the constructor and set as the DataContext, so the panel's bindings read
        /// from this instance, and Update refreshes what they show.
        /// </summary>
        VmProjectWindow viewModel;

        public string Title {get;set;}

        private string helpid = "HM_Welcome";

        public ProjectProperties()
        {
            InitializeComponent();

            // Uses resource key 300, the same text as projectHeader, so the panel title matches
            // the header.
            Title = Velnoza.Wpf.Localization.ResourceLanguageHandler.GetValue(300);

            viewModel = new VmProjectWindow();
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Updates the project values in the Viewmodel
        /// </summary>
        public void UpdateProjectValues()
        {
            viewModel.Update();
        }

        public void updateLanguage()
        {
            projectHeader.Content = Velnoza.Wpf.Localization.ResourceLanguageHandler.GetValue(300);
            CreatedTxt.Content = Velnoza.Wpf.Localization.ResourceLanguageHandler.GetValue(313);
            ModifiedTxt.Content = Velnoza.Wpf.Localization.ResourceLanguageHandler.GetValue(314);
            grpbxProject.Header = Velnoza.Wpf.Localization.ResourceLanguageHandler.GetValue(315);
            TypeTxt.Content = Velnoza.Wpf.Localization.ResourceLanguageHandler.GetValue(317);

            Title = Velnoza.Wpf.Localization.ResourceLanguageHandler.GetValue(300);

            UpdateProjectValues(); //Update because project objects name can have changed
        }

        private void DockableContent_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                // Sends helpid with SHOW_HELP to the registered observers. Marking the event
                // handled stops F1 from bubbling to parent elements.
                NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
                e.Handled = true;
            }
        }
    }
}
