namespace Velnoza.Wpf.Localization
{
    /// <summary>
    /// Text ids of the template window.
    /// </summary>
    public enum Resource
    {
        DELETE_TEMPLATE = 10400,
        FILE,
        THE_TEMPLATE,
        ALREADY_EXIST,
        NO_GROUP_SELECTED,
        INVALID_DEVICE_COUNT,
    }
}
