/*
 * Shows the same localized error dialog for every exception passed in, whatever its type or
 * message.
 */
using System;
using MbusOpcServerInterface.Model;
using MbusOpcServerInterface.Properties;
using Velnoza.Wpf.Localization;

namespace MbusOpcServerInterface
{
	public static class ErrorHandling
	{
		public static void HandleException(Exception ex)
		{
			Dialogs.ShowError(ResourceLanguageHandler.GetValue(2322), ResourceLanguageHandler.GetValue(2321));
		}
	}
}
