using System.Windows;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Shows a message in a DialogBox of the matching type, owned by the main window once it is
    /// shown, and returns the button that closed it.
    /// </summary>
    public static class Dialogs
    {
        public static MessageBoxResult ShowError(string message, string title = null)
        {
            return Show(DialogBox.DialogType.ErrorDialog, message, title);
        }

        public static MessageBoxResult ShowWarning(string message)
        {
            return Show(DialogBox.DialogType.WarningDialog, message, null);
        }

        public static MessageBoxResult ShowInformation(string message)
        {
            return Show(DialogBox.DialogType.InformationDialog, message, null);
        }

        public static MessageBoxResult ShowYesNo(string message, string title)
        {
            return Show(DialogBox.DialogType.YesNoDialog, message, title);
        }

        public static MessageBoxResult ShowYesNoCancel(string message, string title)
        {
            return Show(DialogBox.DialogType.YesNoCancelDialog, message, title);
        }

        private static MessageBoxResult Show(DialogBox.DialogType type, string message, string title)
        {
            DialogBox dialog = new DialogBox(type) { Message = message };
            if (title != null)
            {
                dialog.Title = title;
            }
            // A window can own others only once it has been shown.
            if (ApplicationModel.MainWindowHandle != null && ApplicationModel.MainWindowHandle.IsLoaded)
            {
                dialog.Owner = ApplicationModel.MainWindowHandle;
            }
            dialog.ShowDialog();
            return dialog.Result;
        }
    }
}
