/*
 * Keeps application settings as named values under the ApplicationModel.AppRegKeyLocation key in
 * HKEY_LOCAL_MACHINE, through one shared instance. Each property reads the registry on every get
 * and writes on every set; nothing is cached. Reads never throw and fall back to "" for strings
 * and 0 for integers. Writes open the key for writing, create it if missing, and raise
 * PropertyChanged.
 */
using System;
using Microsoft.Win32;

namespace MbusOpcServerInterface.Interfaces
{
    public sealed class RegistrySettings : PropertyChangedBase
    {
        /// <summary>
        /// Created once on type load; the private constructor stops other instances.
        /// </summary>
        private static readonly RegistrySettings instance = new RegistrySettings();
        private string subKeyName;
        private bool isInitialized;
        
        private RegistrySettings() 
        { }

        public static RegistrySettings Instance
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// Stores the name and marks the instance ready; reads and writes shown here do not depend
        /// on it.
        /// </summary>
        public void Initialize(string subKeyName)
        {
            this.subKeyName = subKeyName;
            isInitialized = true;
        }
        public string Language
        {
            get
            {
                return ReadValue<string>("Language");
            }
            set
            {
                WriteValue("Language", value);
            }
        }
        public string PathTemplates
        {
            get
            {
                return ReadValue<string>("PathTemplates");
            }
            set
            {
                WriteValue("PathTemplates", value);
            }
        }

        /// <summary>
        /// Stored as a DWORD named "WINHEIGHT"; 0 when the value or key is absent.
        /// </summary>
        public Int32 WindowHeight
        {
            get
            {
                return ReadValue<Int32>("WINHEIGHT");
            }
            set
            {
                WriteValue("WINHEIGHT", value);
            }
        }
        public Int32 WindowWidth
        {
            get
            {
                return ReadValue<Int32>("WINWIDTH");
            }
            set
            {
                WriteValue("WINWIDTH", value);
            }
        }
        /// <summary>
        /// Switched to the temporary CSV by InitializeMonitorChannelCmd and compared with the
        /// project's CSV path by StartMonitorCmd.
        /// </summary>
        public string ConfigurationFileName
        {
            get
            {
                return ReadValue<string>("Configurationfilename");
            }
            set
            {
                WriteValue("Configurationfilename", value);
            }
        }
        /// <summary>
        /// An empty string means no original is saved; InitializeMonitorChannelCmd fills it once
        /// and clears it on restore.
        /// </summary>
        public string OriginalConfigurationFileName
        {
            get
            {
                return ReadValue<string>("OriginalConfigurationFileName");
            }
            set
            {
                WriteValue("OriginalConfigurationFileName", value);
            }
        }
        public string ProjectXmlFilePath
        {
            get
            {
                return ReadValue<string>("ProjectXmlFilePath");
            }
            set
            {
                WriteValue("ProjectXmlFilePath", value);
            }
        }
        public string TraceFilePath
        {
            get
            {
                return ReadValue<string>("TraceFilePath");
            }
            set
            {
                WriteValue("TraceFilePath", value);
            }
        }
        public Int32 TraceFileLevel
        {
            get
            {
                return ReadValue<Int32>("TraceFileLevel");
            }
            set
            {
                WriteValue("TraceFileLevel", value);
            }
        }
        public Int32 TraceFileMaxSize
        {
            get
            {
                return ReadValue<Int32>("TraceFileMaxSize");
            }
            set
            {
                WriteValue("TraceFileMaxSize", value);
            }
        }
        public Int32 NumTraceFiles
        {
            get
            {
                return ReadValue<Int32>("NumTraceFiles");
            }
            set
            {
                WriteValue("NumTraceFiles", value);
            }
        }
        public Int32 MonitorTimeLevel
        {
            get
            {
                return ReadValue<Int32>("MonitorTimeLevel");
            }
            set
            {
                WriteValue("MonitorTimeLevel", value);
            }
        }
        public Int32 QuickWrite
        {
            get
            {
                return ReadValue<Int32>("QuickWrite");
            }
            set
            {
                WriteValue("QuickWrite", value);
            }
        }
        private void AssertInitialized()
        {
            if (!isInitialized)
                throw new InvalidOperationException("Settings singleton class is not initialized. Call Settings.Instance.Initialize(string) before use.");
        }
        /// <summary>
        /// Only string and Int32 have a write path; reads go through Convert.ChangeType, so a
        /// stored DWORD comes back as Int32.
        /// </summary>
        private T ReadValue<T>(string valueName) where T : IComparable, IConvertible, IEquatable<T>
        {
            RegistryKey subKey = null;
            try
            {
                // Read-only, so a user without write access to the machine's key still reads it.
                subKey = Registry.LocalMachine.OpenSubKey(ApplicationModel.AppRegKeyLocation);
                // A missing key leaves subKey null, so this throws and the catch returns the
                // default.
                object value = subKey.GetValue(valueName);
                if (value != null)
                    return (T)Convert.ChangeType(value, typeof(T));
                else
                    return GetDefaultValue<T>();
            }
            catch
            {
                // Also covers a value that cannot be converted, such as a non-numeric string read
                // as Int32.
                return GetDefaultValue<T>();
            }
            finally
            {
                if (subKey != null)
                    subKey.Dispose();
            }
        }

        private static T GetDefaultValue<T>() where T : IComparable, IConvertible, IEquatable<T>
        {
            if (typeof(T) == typeof(string))
            {
                // Strings default to empty rather than null, so callers can test with
                // IsNullOrEmpty or compare directly.
                return (T)(object)String.Empty;
            }

            return default(T);
        }

        private void WriteValue<T>(string valueName, T value) where T : IComparable, IConvertible, IEquatable<T>
        {
            using (var subKey = GetSubKey(subKeyName))
            {
                // The kind comes from T, so a type other than string or Int32 throws before
                // anything is written.
                subKey.SetValue(valueName, value, GetKind(typeof(T)));
                // The event carries the registry value name, e.g. "WINHEIGHT" for WindowHeight,
                // not the property name.
                OnPropertyChanged(valueName);
            }
        }

        private RegistryValueKind GetKind(Type t)
        {
            if (t == typeof(String))
                return RegistryValueKind.String;
            if (t == typeof(Int32))
                return RegistryValueKind.DWord;
            throw new ArgumentException(string.Format("Unhandled data type '{0}'", t));
        }
        private RegistryKey GetSubKey(string subKeyName)
        {
            // Opened for writing, which on HKEY_LOCAL_MACHINE usually needs elevated rights; the
            // caller disposes the key.
            var settingsSubkey = Registry.LocalMachine.OpenSubKey(ApplicationModel.AppRegKeyLocation, true);
            if (settingsSubkey == null)
            {
                // Only reached when the key does not exist yet; CreateSubKey makes any missing
                // parent keys too.
                settingsSubkey = Registry.LocalMachine.CreateSubKey(ApplicationModel.AppRegKeyLocation,
                                                                   RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            return settingsSubkey;
        }
    }
}
