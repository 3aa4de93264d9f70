using System.Diagnostics;
using System.ServiceProcess;
using MbusOpcServerInterface.Wpf.Command;

namespace MbusOpcServerInterface.Commands
{
    class StopServerCmd : ICmd<VoidParam>
    {
        private readonly VmMainWindow mainViewModel;

        public StopServerCmd(VmMainWindow mainViewModel)
        {
            this.mainViewModel = mainViewModel;
        }

        /// <summary>
        /// Enabled only while an MBusOPC process is running and the monitor is not reading.
        /// </summary>
        public bool CanExecute
        {
            get{
				Process[] processList = Process.GetProcessesByName("MBusOPC");
				if(processList.Length == 0)return false;
				return mainViewModel.MainWindow.MonitorTagReader == null || !mainViewModel.MainWindow.MonitorTagReader.IsReading;
            }
        }

        public void Execute(VoidParam param)
        {
            // Stop service
            ServiceController sc = new ServiceController();
            sc.MachineName=".";
            sc.ServiceName = "MBus";
            // Stop requests the stop and returns without waiting. Errors, such as the service not
            // being installed or already being stopped, are ignored.
            try
            {
                sc.Stop();
            }
            catch { }
            sc.Dispose();

            // Kill process 
            Process[] processList = Process.GetProcessesByName("MBusOPC");
            // Every MBusOPC process is killed, whether or not the service stop succeeded. One that
            // has exited since, or is exiting, is passed over.
            foreach (Process p in processList)
            {
                try
                {
                    p.Kill();
                }
                catch { }
            }
        }
    }
}
