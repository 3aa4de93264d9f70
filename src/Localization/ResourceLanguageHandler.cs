using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MbusOpcServerInterface.Interfaces;

namespace Velnoza.Wpf.Localization
{
    /// <summary>
    /// The program's texts by number. A language is a file Languages\&lt;name&gt;.txt beside the
    /// program, one "number=text" a line ('#' starts a comment). The current language is the
    /// one stored in RegistrySettings.Language, English when none is stored or its file is
    /// missing. The named ids and the token enums use numbers from 10000 up.
    /// </summary>
    public static class ResourceLanguageHandler
    {
        private const string DefaultLanguage = "English";
        private static Dictionary<int, string> texts;
        private static string currentLanguage;

        public const int App_Program_TagName = 10600;
        public const int App_Program_DataRecord = 10601;
        public const int App_Program_TagType = 10602;
        public const int App_Program_DataType = 10603;
        public const int App_Program_Description = 10604;
        public const int App_Program_LowLimit = 10605;
        public const int App_Program_HighLimit = 10606;
        public const int App_Program_Factor = 10607;
        public const int App_Program_Register = 10608;
        public const int App_Program_Write = 10609;
        public const int App_TaggingEvent_DeleteTag = 10610;
        public const int App_TaggingEvent_DeleteTags1 = 10611;
        public const int App_TaggingEvent_DeleteTags2 = 10612;
        public const int Tag_RemoveTag = 10613;
        public const int App_ListView_NewTag = 10614;
        public const int App_ListView_DeleteTag = 10615;
        public const int App_ListView_TagProperties = 10616;
        public const int App_ListView_CopyTag = 10617;
        public const int App_ListView_PasteTag = 10618;
        public const int App_ListView_CutTag = 10619;
        public const int App_ListView_WriteTag = 10620;
        public const int App_Program_Value = 10621;
        public const int App_Program_Quality = 10622;
        public const int App_Program_TimeStamp = 10623;

        private static string LanguageFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages"); }
        }

        /// <summary>
        /// The names of the language files found, in alphabetical order.
        /// </summary>
        public static List<string> AvailableLanguages
        {
            get
            {
                if (!Directory.Exists(LanguageFolder))
                {
                    return new List<string>();
                }
                return Directory.GetFiles(LanguageFolder, "*.txt").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToList();
            }
        }

        public static string getCurrentLanguage()
        {
            EnsureLoaded();
            return currentLanguage;
        }

        /// <summary>
        /// Makes the language current; an empty name, or one without a file, gives English.
        /// </summary>
        public static void SetLanguage(string language)
        {
            Load(language);
        }

        /// <summary>
        /// The text of the id in the current language, or "#id" when it has none; never null.
        /// </summary>
        public static string GetValue(int id)
        {
            EnsureLoaded();
            string text;
            return texts.TryGetValue(id, out text) ? text : "#" + id;
        }

        /// <summary>
        /// The text of the id with its {0}, {1} ... filled from args.
        /// </summary>
        public static string GetValue(int id, params object[] args)
        {
            return string.Format(GetValue(id), args);
        }

        private static void EnsureLoaded()
        {
            if (texts == null)
            {
                Load(RegistrySettings.Instance.Language);
            }
        }

        private static void Load(string language)
        {
            if (string.IsNullOrEmpty(language) || !AvailableLanguages.Contains(language))
            {
                language = DefaultLanguage;
            }
            var loaded = new Dictionary<int, string>();
            string path = Path.Combine(LanguageFolder, language + ".txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    int separator = line.IndexOf('=');
                    int id;
                    if (!line.StartsWith("#") && separator > 0 && int.TryParse(line.Substring(0, separator), out id))
                    {
                        loaded[id] = line.Substring(separator + 1);
                    }
                }
            }
            texts = loaded;
            currentLanguage = language;
        }
    }
}
