/*
 * Narrows the OPC configuration to one channel for the monitor. It clones the project root, keeps
 * only a clone of the chosen channel, saves that as a CSV under C:\temp, and points the
 * ConfigurationFileName registry setting at it. The file name that was there before is kept in
 * OriginalConfigurationFileName. RestoreOriginalConfigurationFileName writes it back and clears
 * that setting. The command can run only while the license status is DemoMode.
 */
using System;
using System.Linq;
using System.Windows;
using MbusOpcServerInterface.CSVParser;
using MbusOpcServerInterface.Monitor;
using MbusOpcServerInterface.Wpf.Command;
using Velnoza.Wpf.Localization;
using Velnoza.Licensing;

namespace MbusOpcServerInterface.Commands
{
    class InitializeMonitorChannelCmd : ICmd<ChannelModel>
    {      
        private readonly VmMainWindow mainViewModel;
        /// <summary>
        /// Set by Execute before CreateTemporaryConfiguration reads it, so that method must not be
        /// called first.
        /// </summary>
        ChannelModel selectedChannel;
       
        public InitializeMonitorChannelCmd(VmMainWindow mainViewModel)
        {
            this.mainViewModel = mainViewModel;
        }

        public bool CanExecute
        {
            get 
            {
                // True only for DemoMode; every other license status disables the command.
                return mainViewModel.License.Status==LicenseStatus.DemoMode ? true : false;
            }
        }

        public void Execute(ChannelModel param)
        {
            if (!CanExecute)
                return;

            selectedChannel = param;
            // Empty when the monitor is not running, so the messages below then carry no restart
            // warning.
            string warningRestart = mainViewModel.IsMonitorRunning ? "\n\n" +ResourceLanguageHandler.GetValue((int)LanguageEnums.Msg.WarningRestartMonitor) : "";

            if (selectedChannel != null)
            {
                // Save currentCSV file as temporary CSV containing only selected channel
                if(selectedChannel.ObjectTag==null)
                {
                    // A channel without ObjectTag puts back the saved original file name, if there
                    // is one, before the message is shown, so the monitor reverts to the full
                    // configuration.
                    RestoreOriginalConfigurationFileName();
                    MessageBox.Show(
                        ResourceLanguageHandler.GetValue((int)LanguageEnums.Msg.NoSampleTagInProject)+warningRestart,
                        ResourceLanguageHandler.GetValue((int)LanguageEnums.Common.Warning),
                        MessageBoxButton.OK, MessageBoxImage.Information);

                    return;
                }

                // Cancel or closing the box returns with both registry settings unchanged.
                if(MessageBoxResult.OK != MessageBox.Show(
                    ResourceLanguageHandler.GetValue((int)LanguageEnums.Msg.ChangeMonitorChannel)+warningRestart,
                    ResourceLanguageHandler.GetValue((int)LanguageEnums.Common.Warning),
                    MessageBoxButton.OKCancel, MessageBoxImage.Information))
            
                    return;

                // Must run before ConfigurationFileName is overwritten, or the temporary path
                // would be recorded as the original.
                SaveOriginalConfigurationFileName();
                string temporaryConfiguration = CreateTemporaryConfiguration();
                // On null the old ConfigurationFileName stays, though
                // OriginalConfigurationFileName may already have been set above.
                if (temporaryConfiguration != null)
                    Interfaces.RegistrySettings.Instance.ConfigurationFileName = temporaryConfiguration;
            }
        }

        void SaveOriginalConfigurationFileName()
        {
            // Only fills an empty slot, so after several channel switches it still holds the first
            // real file and not the temporary one.
            if (string.IsNullOrEmpty(Interfaces.RegistrySettings.Instance.OriginalConfigurationFileName))
            {
                Interfaces.RegistrySettings.Instance.OriginalConfigurationFileName = Interfaces.RegistrySettings.Instance.ConfigurationFileName;
            }
        }

        /// <summary>
        /// Shows the error and returns null if cloning, the name lookup or the save fails. The
        /// lookup needs exactly one channel with that name.
        /// </summary>
        private string CreateTemporaryConfiguration()
        {
            try
            {
                // The clone is changed rather than the live root, so the open project keeps all
                // its channels.
                RootModel rootModel = (RootModel)mainViewModel.OpcServerContainer.Root.Clone();
                // Single throws when no channel or more than one has this name; the catch below
                // then shows the error.
                ChannelModel ch = (ChannelModel)mainViewModel.OpcServerContainer.GetAllChannels().Single(p => p.ChannelName.Equals(selectedChannel.ChannelName)).Clone();
                rootModel.Channels.Clear();
                rootModel.Channels.Add(ch);
                System.IO.Directory.CreateDirectory(@"C:\temp");
                // The same fixed path is overwritten on every switch.
                CSVHandler.Save(@"C:\temp\temporary-opc-configuration.csv", rootModel);
                return @"C:\temp\temporary-opc-configuration.csv";
            }
            catch (Exception ex)
            {
                Dialogs.ShowError(ResourceLanguageHandler.GetValue(400) + " " + ex.Message);
            }
            return null;
        }

        void RestoreOriginalConfigurationFileName()
        {
            string pathToOriginalFile = Interfaces.RegistrySettings.Instance.OriginalConfigurationFileName;
            if (!string.IsNullOrEmpty(pathToOriginalFile))
            {
                Interfaces.RegistrySettings.Instance.ConfigurationFileName = pathToOriginalFile;
                // Cleared so the next SaveOriginalConfigurationFileName records the file that is
                // current at that time.
                Interfaces.RegistrySettings.Instance.OriginalConfigurationFileName = "";
            }
        }
    }
}
