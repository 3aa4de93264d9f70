/*
 * Numbers the tree's context-menu texts for lookup in ResourceLanguageHandler.
 */
namespace Velnoza.Wpf.Localization
{
    /// <summary>
    /// Text ids of the tree's context menu.
    /// </summary>
    public static class SeverityDescriptions
    {
        /// <summary>
        /// Members count up from 10500, so add_channel is 10501 and propertiesMenuLabel is 10511.
        /// </summary>
        public enum RESOURCE_ID
        {
            Delete_confirm_title = 10500,
            add_channel,
            Groups_add,
            add_device,
            add_tag,
            Del,
            OtherActions_SaveTemplate,
            OtherActions_Copy,
            OtherActions_Paste,
            OtherActions_Cut,
            OtherActions_ImportTemplate,
            propertiesMenuLabel,
        }
    }
}
