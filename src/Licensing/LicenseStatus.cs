namespace Velnoza.Licensing
{
    /// <summary>
    /// The licence state the program runs in.
    /// </summary>
    public enum LicenseStatus
    {
        DemoMode,
    }
}
