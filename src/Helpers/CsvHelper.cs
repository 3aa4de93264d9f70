/*
 * Cleans up names and splits a trailing "-number" suffix off names, such as "Pump-07" into "Pump"
 * and "07".
 */
using System;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MbusOpcServerInterface.Helpers
{
    public static class CsvHelper
    {
        /// <summary>
        /// Matches a hyphen and digits only at the very end. "Pump-07" gives "07", while "Pump-7a"
        /// and "Pump" do not match.
        /// </summary>
        static readonly Regex nameNumberRegex = new Regex(@"-(?<num>\d+)$", RegexOptions.RightToLeft);

        public static string MakeProperName(string name)
        {
            string result = name;
            // Only the lowercase å, ä and ö are replaced; uppercase forms pass through.
            result = result.Replace('å', 'a').Replace('ä', 'a').Replace('ö', 'o');
            // Words typed all in capitals stay unchanged. "växel rum" becomes "Vaxel Rum", then
            // "VaxelRum".
            result = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(result);
            result = string.Join("", result.Split()); //Removes whitespaces
            return result;
        }

        public static string GetNameNumber(string name)
        {
            Match match = nameNumberRegex.Match(name);
            if (match.Success)
                return match.Groups["num"].Value;
            return null;
        }

        public static string GetNameWithoutNumber(this string name)
        {
            Match match = nameNumberRegex.Match(name);
            if (match.Success)
            {
                // Drops the hyphen as well: "Pump-07" becomes "Pump".
                name = name.Substring(0, name.Length - match.Length);
            }
            return name;
        }
    }
}
