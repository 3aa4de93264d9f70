/*
 * Writes one value to a single tag. The window shows the tag's item id and display data type, and
 * sends the text box content to the OPC interface under that item id.
 */
using System.Windows;
using System.Windows.Controls;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Interaction logic for writeWindow.xaml
    /// </summary>
    public partial class WriteWindow : Window
    {
        TagModel tag = null;

        public WriteWindow(TagModel Tag)
        {
            tag = Tag;
            InitializeComponent();

            itemId.Text = tag.ItemId;
            dataType.Content = tag.ViewDataType;
        }

        private void closeB_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void WriteB_Click(object sender, RoutedEventArgs e)
        {
            // The text is passed exactly as typed, and the window stays open afterwards, so
            // repeated writes are possible.
            OpcInterface.Write(tag.ItemId, textBox1.Text);
        }
    }
}
