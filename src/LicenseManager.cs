using Velnoza.Licensing;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// The program's licence state. No licence can be entered in this build, so the program runs
    /// in demo mode, which caps the monitor at 30 minutes and at one chosen channel.
    /// </summary>
    public class LicenseManager
    {
        private LicenseManager()
        {
        }

        public static LicenseManager Instance { get; } = new LicenseManager();

        public LicenseStatus Status { get; } = LicenseStatus.DemoMode;

        public bool IsDemoModeActive
        {
            get { return Status == LicenseStatus.DemoMode; }
        }
    }
}
