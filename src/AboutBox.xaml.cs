using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Win32;
using MbusOpcServerInterface.Helpers;
using Velnoza.Wpf.Localization;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox : Window
    {
        /// <summary>
        /// main constructor
        /// </summary>
        public AboutBox()
        {
            // Every property is assigned before DataContext is set at the end, because the class
            // raises no change notifications and the bindings read each value only once.
            InitializeComponent();
            ExplorerVersion = "Version " + AssemblyInfo.InformationalVersion;
            Copyright = AssemblyInfo.Copyright;
            VelnozaUri = ResourceLanguageHandler.GetValue((int)TextTokens.VelnozaWebsiteAboutBox);
            // GetOpcServerInfo also fills OpcServerPath as a side effect, so it has to run before
            // DataContext is assigned.
            OpcServerVersion = "VelnoZa M-Bus OPC Server — Version " + GetOpcServerInfo();
            EasyOpcVersion = "OPC Labs QuickOPC — Version " + GetEasyOpcVersion();
            DataContext = this;
        }

        /// <summary>
        /// Gets the info strings.
        /// </summary>
        public string ExplorerVersion { get; set; }

        public string Copyright { get; set; }

        public string VelnozaUri { get; set; }

        public string OpcServerVersion { get; set; }


        public string OpcServerPath { get; set; }

        public string EasyOpcVersion { get; set; }

        /// <summary>
        /// Handles a click on the link on the window.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // The URI goes to explorer.exe to open it. If that throws, the exception is
                // swallowed and e.Handled stays false.
                var psi = new ProcessStartInfo("explorer.exe", e.Uri.AbsoluteUri);
                Process.Start(psi);
                e.Handled = true;
            }
            catch
            {
                // hyperlink was not OK - not much we can do here
            }
        }

        /// <summary>
        /// Gets the OPC server info.
        /// </summary>
        private string GetOpcServerInfo()
        {
            // Look up the registry
            string clsid = null;
            // The default value of the ProgID's CLSID key holds the class id. When the key is
            // missing, the null-conditional gives null and the method returns "N/A".
            using (RegistryKey progIdKey = Registry.ClassesRoot.OpenSubKey(@"VelnoZa.MBus.2\CLSID"))
            {
                clsid = (string)progIdKey?.GetValue(null);
            }

            // if the clsid is defined
            if (!string.IsNullOrEmpty(clsid))
            {
                // The default value of LocalServer32 is the server executable path, which may be
                // wrapped in quotes.
                using (RegistryKey clsIdKey = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid + @"\LocalServer32"))
                {
                    // Get the server path
                    OpcServerPath = (string)clsIdKey?.GetValue(null);
                }
            }

            // if the server path is defined
            if (!string.IsNullOrEmpty(OpcServerPath))
            {
                // clear the quotation marks
                OpcServerPath = OpcServerPath.Replace("\"", "");

                // A registered path whose file is gone counts as no server.
                if (!System.IO.File.Exists(OpcServerPath))
                {
                    return "N/A";
                }
                FileVersionInfo serverVersionInfo = FileVersionInfo.GetVersionInfo(OpcServerPath);
                bool? is64Bit = Bitness.UnmanagedBinaryIs64Bit(OpcServerPath);

                return serverVersionInfo.ProductVersion;
            }

            // in other cases the server was not found
            return "N/A";
        }

        /// <summary>
        /// Looks up the version of the QuickOPC library the Explorer was built with.
        /// </summary>
        private string GetEasyOpcVersion()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyName[] referencedAssemblies = assembly.GetReferencedAssemblies();

            // Single throws unless exactly one referenced assembly has this name. The version is
            // the one recorded at build time, not the one loaded at run time.
            return referencedAssemblies.Single(p => p.Name.Equals("OpcLabs.EasyOpcClassic")).Version.ToString();
        }
    }
}
