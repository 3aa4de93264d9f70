using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Velnoza.Wpf.Localization;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Checks the texts typed in the property windows. An empty text is valid everywhere but in
    /// a file name, since an empty setting means the default. The showMessage flag names the
    /// text in an error dialog when it fails; the name checks show it unless told not to.
    /// </summary>
    public static class InputValidator
    {
        private static readonly Regex itemName = new Regex(@"^[A-Za-z0-9_\-]*$");
        private static readonly Regex ipAddress = new Regex(@"^((25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)\.){3}(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)$");
        private static readonly Regex hex = new Regex(@"^[0-9A-Fa-f]*$");
        private static readonly Regex bcd = new Regex(@"^[0-9]*$");

        /// <summary>
        /// Digits only, within the range of an int.
        /// </summary>
        public static bool ValidateInt(string text)
        {
            int value;
            return text == "" || int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value);
        }

        public static bool ValidateInt(string text, int min, int max)
        {
            int value;
            return text == "" || (int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value) && value >= min && value <= max);
        }

        /// <summary>
        /// Letters, digits, '_' and '-': a '.' would split the OPC item id.
        /// </summary>
        public static bool ValidateItemName(string name, bool showMessage = true)
        {
            return Check(itemName, name, showMessage, 3083);
        }

        /// <summary>
        /// A file name the server's Modbus and M-Bus ASCII drivers read: letters, digits, '_' and
        /// '-' only.
        /// </summary>
        public static bool ValidateFilename(string fileName, bool showMessage = true)
        {
            if (fileName != "" && itemName.IsMatch(fileName))
            {
                return true;
            }
            if (showMessage)
            {
                ShowInvalid(3084, fileName);
            }
            return false;
        }

        /// <summary>
        /// Four dotted numbers from 0 to 255.
        /// </summary>
        public static bool ValidateIPString(string text, bool showMessage)
        {
            return Check(ipAddress, text, showMessage, 3080);
        }

        public static bool ValidateHexString(string text, bool showMessage)
        {
            return Check(hex, text, showMessage, 3081);
        }

        /// <summary>
        /// Decimal digits only, as in the identification number of a secondary address.
        /// </summary>
        public static bool ValidateBCDString(string text, bool showMessage)
        {
            return Check(bcd, text, showMessage, 3082);
        }

        private static bool Check(Regex rule, string text, bool showMessage, int messageId)
        {
            if (text == "" || rule.IsMatch(text))
            {
                return true;
            }
            if (showMessage)
            {
                ShowInvalid(messageId, text);
            }
            return false;
        }

        /// <summary>
        /// Kept apart, so the checks above run where no dialog can be shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowInvalid(int messageId, string text)
        {
            Dialogs.ShowError(ResourceLanguageHandler.GetValue(messageId) + " " + text);
        }
    }
}
