namespace MbusOpcServerInterface.ViewModels
{
    /// <summary>
    /// The state a property window binds: whether its node may be edited.
    /// </summary>
    public class VmPropWin : PropertyChangedBase
    {
        private bool canEdit;

        public bool CanEdit
        {
            get { return canEdit; }
            set
            {
                canEdit = value;
                OnPropertyChanged("CanEdit");
            }
        }
    }
}
