/*
 * Carries one biometric result to event handlers, along with related objects, event ID data, a
 * custom string, a name and value pair, hat and mask detection flags and a mask confidence.
 */
namespace NCheck.Core.Model
{
    using System;
    using System.Collections.Generic;

    public class BiometricResultEventArgs : EventArgs
    {
        #region Properties

        public BiometricResult Result { get; set; }

        public List<object> Objects { get; set; }

        public List<EventIdData> EventIdData { get; set; }

        public string customData { get; set; }

        public (string, object) Attribute { get; set; }

        public bool HatDetected { get; set; }

        public bool MaskDetected { get; set; }

        public int MaskConfidece { get; set; }

        #endregion
    }
}
