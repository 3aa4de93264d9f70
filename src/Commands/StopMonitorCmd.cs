/*
 * Stops the shared monitor reader, then disposes it and clears it so the next start builds a new
 * one.
 */
using System.Threading;
using MbusOpcServerInterface.Wpf.Command;

namespace MbusOpcServerInterface.Commands
{
    class StopMonitorCmd : ICmd<VoidParam>
    {
        private readonly VmMainWindow mainViewModel;

        public StopMonitorCmd(VmMainWindow mainViewModel)
        {
            this.mainViewModel = mainViewModel;
        }

        public bool CanExecute
        {
            get 
            { 
                return mainViewModel.MainWindow.MonitorTagReader != null && mainViewModel.MainWindow.MonitorTagReader.IsReading;
            }
        }

        public void Execute(VoidParam p)
        {
            if (mainViewModel.MainWindow.MonitorTagReader != null)
            {
                mainViewModel.MainWindow.MonitorTagReader.StopMonitor();

                // Blocks the calling thread for half a second between StopMonitor and Dispose.
                Thread.Sleep(500);

                mainViewModel.IsMonitorRunning = false;
                mainViewModel.MainWindow.MonitorTagReader.Dispose();
                // Cleared so StartMonitorCmd.CanExecute treats the monitor as idle and creates a
                // new reader.
                mainViewModel.MainWindow.MonitorTagReader = null;
            }
        }
    }
}
