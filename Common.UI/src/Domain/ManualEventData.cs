/*
 * Holds the bindable options for a manual event: two capture switches and an optional event type.
 * Each setter raises change notification through SetProperty only when the value differs.
 */
using NCheck.Core.Model;
using Prism.Mvvm;

namespace Common.UI.Domain
{
    public class ManualEventData : BindableBase
    {
        private bool _enableCapture;
        public bool EnableCapture
        {
            get
            {
                return _enableCapture;
            }
            set
            {
                SetProperty(ref _enableCapture,value);
            }
        }

        private bool _enableCaptureOnly;
        public bool EnableCaptureOnly
        {
            get
            {
                return _enableCaptureOnly;
            }
            set
            {
                SetProperty(ref _enableCaptureOnly, value);
            }
        }

        /// <summary>
        /// Nullable, so the state where no event type has been chosen stays distinct from every
        /// EventType value.
        /// </summary>
        private EventType? _eventType;
        public EventType? EventType
        {
            get
            {
                return _eventType;
            }
            set
            {
                SetProperty(ref _eventType, value);
            }
        }
    }
}
