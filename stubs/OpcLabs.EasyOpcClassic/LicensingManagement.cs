// Stand-in for the OPC DA client library (not served by any registry): its licence
// registration. This stand-in has no licensed mode to grant.
using System.Reflection;

namespace OpcLabs.BaseLib.ComponentModel
{
    public class LicensingManagement
    {
        public static LicensingManagement Instance { get; } = new LicensingManagement();

        /// <summary>
        /// Looks the key resource up in the assembly; whether or not it is there, nothing is
        /// registered.
        /// </summary>
        public void RegisterManagedResource(string componentName, string licenseName, Assembly assembly, string resourceName)
        {
            using (assembly.GetManifestResourceStream(resourceName))
            {
            }
        }
    }
}
