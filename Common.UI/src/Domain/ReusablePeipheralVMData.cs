/*
 * Pairs a Peripheral with an external flag for binding; both raise change notification through
 * SetProperty.
 */
using NCheck.Core.Model;
using Prism.Mvvm;

namespace Common.UI.Domain
{
    public class ReusablePeipheralVMData : BindableBase
    {
        private bool _isExternal;
        public bool IsExternal
        {
            get
            {
                return _isExternal;
            }
            set
            {
                SetProperty(ref _isExternal,value);
            }
        }

        private Peripheral _peripheral;
        public Peripheral Peripheral
        {
            get
            {
                return _peripheral;
            }
            set
            {
                SetProperty(ref _peripheral, value);
            }
        }

        /// <summary>
        /// A plain auto-property that raises no change notification, unlike the others, and holds
        /// any object.
        /// </summary>
        public object ReusablePerihperalVM { get; set; }
    }
}
