/*
 * Opens a search window that is not modal, centred over the owner window given at construction,
 * and is enabled only while the main container's root holds at least one channel.
 */
using System.Windows;
using MbusOpcServerInterface.Wpf.Command;

namespace MbusOpcServerInterface.Commands
{
    class FindCmd : ICmd<VoidParam>
    {
        private readonly Window owner;

        public FindCmd(Window owner)
        {
            this.owner = owner;
        }

        public bool CanExecute
        {
            get 
            {
                return ApplicationModel.MainContainer.Root.Channels.Count > 0;
            }
        }

        public void Execute(VoidParam param)
        {
            // Show returns at once, so each call adds another search window.
            new SearchWindow
            {
                Owner = this.owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            }.Show();
        }
    }
}
