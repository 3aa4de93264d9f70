using System.Windows.Controls;
using System.Windows.Input;

namespace MbusOpcServerInterface.Wpf.Controls
{
    /// <summary>
    /// A text box that selects its whole text when it gets the focus.
    /// </summary>
    public class SelectOnFocusTextBox : TextBox
    {
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            SelectAll();
        }
    }
}
