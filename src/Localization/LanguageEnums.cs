namespace Velnoza.Wpf.Localization
{
    /// <summary>
    /// Text ids of the monitor's messages and of common captions.
    /// </summary>
    public static class LanguageEnums
    {
        public enum Msg
        {
            WarningRestartMonitor = 10200,
            NoSampleTagInProject,
            ChangeMonitorChannel,
            NotOpenedOrSavedProject,
            OpenProjectFileNecessaryForMonitorStart,
        }

        public enum Common
        {
            Warning = 10300,
        }
    }
}
