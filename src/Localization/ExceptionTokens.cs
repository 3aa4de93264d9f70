namespace Velnoza.Wpf.Localization
{
    /// <summary>
    /// Text ids of error titles.
    /// </summary>
    public enum ExceptionTokens
    {
        Invalid = 10100,
    }
}
