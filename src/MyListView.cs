using System.Windows.Controls;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// The list view of the channel, device and tag panels.
    /// </summary>
    public class MyListView : ListView
    {
    }
}
