using Ionic.Zip;

namespace MbusOpcServerInterface.ViewModels
{
    /// <summary>
    /// A template group in a backup: its name and its folder entry.
    /// </summary>
    public class ZipEntryData
    {
        public string Name { get; set; }
        public ZipEntry Entry { get; set; }
    }
}
