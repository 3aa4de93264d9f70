namespace Velnoza.Wpf.Localization
{
    /// <summary>
    /// Text ids of the about, backup and restore windows.
    /// </summary>
    public enum TextTokens
    {
        VelnozaWebsiteAboutBox = 10000,
        SelectBackupPath,
        BackuprestoreSucces,
        BackuprestoreFailure,
        SelectRestorePath,
        FilecopiedToDestinationFolder,
        BackupAndRestore,
        SelectTemplateLocation,
        FindVelnozaBackup,
        WrongBackupFile,
    }
}
