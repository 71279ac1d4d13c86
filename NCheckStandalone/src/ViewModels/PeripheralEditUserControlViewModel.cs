/*
 * Holds an editable copy of a peripheral for a view, so edits change the copy and not the object
 * passed in.
 */
using NCheck.Core.Model;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace NCheckStandalone.ViewModels
{
    public class PeripheralEditUserControlViewModel : BindableBase
    {
        private Peripheral _editedPeripheral;
        public Peripheral EditedPeripheral
        {
            get { return _editedPeripheral; }
            set { SetProperty(ref _editedPeripheral, value); }
        }

        /// <summary>
        /// Copies the code, ID, name and status into a new Peripheral. Any other members keep their
        /// defaults, and a null activePeripheral throws NullReferenceException.
        /// </summary>
        public PeripheralEditUserControlViewModel(IRegionManager _regionManager, IEventAggregator _eventAggregator, Peripheral activePeripheral)
        {
            this.EditedPeripheral = new Peripheral()
            {
                PeripheralCode = activePeripheral.PeripheralCode,
                PeripheralID = activePeripheral.PeripheralID,
                PeripheralName = activePeripheral.PeripheralName,
                Status = activePeripheral.Status
            };
        }
    }
}
