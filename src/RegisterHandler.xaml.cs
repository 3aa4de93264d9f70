/*
 * Hosts the register map view model and scrolls the register list back to its first row after each
 * rebuild, whether triggered from inside the view model or by an outside Update call.
 */
using System.Windows.Controls;
using MbusOpcServerInterface.ViewModels;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Interaction logic for RegisterHandler.xaml
    /// </summary>
    public partial class RegisterHandler : UserControl
    {
        private VmRegisterHandler _ViewModel;

        public RegisterHandler()
        {
            InitializeComponent();
            _ViewModel = new VmRegisterHandler();
            DataContext = _ViewModel;
            // The view model's constructor already ran Init before this callback was registered,
            // so this second Init is the first one that scrolls the list.
            _ViewModel.RegisterRefreshAction(() =>
            {
                ScrollTagList();
            });
            _ViewModel.Init();
        }
        public void Update()
        {

            // While the control is hidden, the map is not rebuilt and stays stale until Update is
            // called while the control is visible.
            if (!IsVisible)
            {
                return;
            }
            
            if (_ViewModel!=null)
            {
                _ViewModel.Init();
            }
            ScrollTagList();
        }
        private void ScrollTagList()
        {
            if (ListRegisters.Items.Count>0)
            {
                ListRegisters.ScrollIntoView(ListRegisters.Items[0]);
            }
        }
    }
}
