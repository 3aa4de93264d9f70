using Velnoza.Licensing;

namespace MbusOpcServerInterface.ViewModels
{
    /// <summary>
    /// The licence state as the main window's commands read it.
    /// </summary>
    public class VmLicense
    {
        public LicenseStatus Status
        {
            get { return LicenseManager.Instance.Status; }
        }
    }
}
