namespace MbusOpcServerInterface.Helpers
{
    /// <summary>
    /// The state of the watched configuration file, as ConfigFileWatcher finds it.
    /// </summary>
    public enum ProjectFileStatus
    {
        Unexisting,
        Unlocked,
        LockedByMe,
        LockedByOther,
        Unauthorized,
    }
}
