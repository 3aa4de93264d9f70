/*
 * Edits the version string of a project. The text box starts with the current version, and the
 * button writes the text straight back into the shared ProjectModel before closing. Closing the
 * window any other way leaves the version as it was.
 */
using MbusOpcServerInterface.Model;
using System.Windows;


namespace MbusOpcServerInterface
{
    /// <summary>
    /// Interaction logic for ChangeVersionWin.xaml
    /// </summary>
    public partial class ChangeVersionWin : Window
    {

        private readonly ProjectModel currentProject;

        public ChangeVersionWin(ProjectModel currentProject)
        {
            this.currentProject = currentProject;
            InitializeComponent();
            textBox1.Text = currentProject.Version;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            currentProject.Version = textBox1.Text;
            Close();
        }
    }
}
