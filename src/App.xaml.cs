/*
 * Reports any exception that reaches the WPF dispatcher unhandled by showing its message, plus the
 * inner exception's message and stack trace, in an error box, then shuts the application down.
 */
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace MbusOpcServerInterface {
	public partial class App : System.Windows.Application {
		private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("A fatal error has occurred during startup of the program!");
			sb.AppendLine("You should consider reinstalling the application before continuing.");
			sb.AppendLine();
			sb.AppendLine("EXCEPTION:\n" + e.Exception.Message);
			if(e.Exception.InnerException != null) {
				sb.AppendLine();		
				// Only the inner exception contributes a stack trace.
				sb.AppendLine("INNER EXCEPTION:\n" + e.Exception.InnerException.Message + "\n" + e.Exception.InnerException.StackTrace);
			}
			MessageBox.Show(sb.ToString(), "VelnoZa M-Bus Explorer", MessageBoxButton.OK, MessageBoxImage.Error);
			// Marking the exception handled stops WPF's default crash, so Shutdown ends the
			// program instead.
			e.Handled = true;
			Application.Current.Shutdown();
		}
	}
}
