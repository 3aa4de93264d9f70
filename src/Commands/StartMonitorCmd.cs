/*
 * Starts the tag monitor for a device. It first checks that a project is open and saved, and that
 * its paths match the registry settings. It then creates the OpcTagReader if none exists and
 * begins monitoring. The reader is kept on the main window and shared with StopMonitorCmd, which
 * disposes it and sets it back to null.
 */
using System;
using MbusOpcServerInterface.Interfaces;
using MbusOpcServerInterface.Monitor;
using MbusOpcServerInterface.Wpf.Command;
using Velnoza.Wpf.Localization;

namespace MbusOpcServerInterface.Commands
{
    class StartMonitorCmd : ICmd<DeviceModel>
    {      
        private readonly VmMainWindow mainViewModel;
        private DeviceModel activeDevice;

        public StartMonitorCmd(VmMainWindow mainViewModel)
        {
            this.mainViewModel = mainViewModel;
        }

        public bool CanExecute
        {
            get 
            {
                // No reader yet means nothing is reading, so an open project is enough.
                if(mainViewModel.MainWindow.MonitorTagReader==null)
                        return ApplicationModel.HasOpenProject;

                return ApplicationModel.HasOpenProject && !mainViewModel.MainWindow.MonitorTagReader.IsReading; 
                    
            }
        }

        public void Execute(DeviceModel param)
        {
            if (!ValidateActiveProject())
                return;

            activeDevice = param;
            try
            {               
                // Created on first use and kept for later starts, until StopMonitorCmd clears it.
                if (mainViewModel.MainWindow.MonitorTagReader == null)
                {
                    mainViewModel.MainWindow.MonitorTagReader = new OpcTagReader(this.mainViewModel);    
                }

                // A reader that is already reading is left alone rather than started twice.
                if (!mainViewModel.MainWindow.MonitorTagReader.IsReading)
                {
                    mainViewModel.MainWindow.MonitorTagReader.BeginMonitor(this.activeDevice);
                }
            }
            catch (Exception e)
            {
                // Failures in creating the reader or in BeginMonitor are shown as a warning and
                // not rethrown.
                Dialogs.ShowWarning(e.Message);
            }
        }

        private bool ValidateActiveProject()
        {
            string configurationFilename = RegistrySettings.Instance.ConfigurationFileName;
            string originalConfigurationFilename = RegistrySettings.Instance.OriginalConfigurationFileName;
            string projectFilename = RegistrySettings.Instance.ProjectXmlFilePath;

            if (ApplicationModel.IsModified || !ApplicationModel.HasOpenProject)
            {
                Dialogs.ShowWarning(ResourceLanguageHandler.GetValue((int)LanguageEnums.Msg.NotOpenedOrSavedProject));
                return false;
            }

            // The CSV path may match either the current or the saved original configuration file.
            // So after InitializeMonitorChannelCmd has switched to its temporary CSV, the project
            // still passes.
            if ((projectFilename != ApplicationModel.MainProject.ProjectPath) || 
                ((configurationFilename != ApplicationModel.MainProject.CsvPath) && (originalConfigurationFilename != ApplicationModel.MainProject.CsvPath)))
            {
                Dialogs.ShowWarning(ResourceLanguageHandler.GetValue((int)LanguageEnums.Msg.OpenProjectFileNecessaryForMonitorStart));
                return false;
            }
            return true;
        }
    }
}
