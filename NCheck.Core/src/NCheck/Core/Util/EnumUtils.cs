using NCheck.Core.Model;
using System;

namespace NCheck.Core.Util
{
    public static class EnumUtils
    {
        /// <summary>
        /// The biometric modality a capturing peripheral gives.
        /// </summary>
        public static BiometricType GetBiometricTypeFromPeripheral(PeripheralType peripheralType)
        {
            switch (peripheralType)
            {
                case PeripheralType.FACE:
                    return BiometricType.FACE;
                case PeripheralType.FINGER:
                    return BiometricType.FINGER;
                case PeripheralType.IRIS:
                    return BiometricType.IRIS;
                default:
                    throw new ArgumentOutOfRangeException(nameof(peripheralType), peripheralType, "Not a biometric peripheral");
            }
        }
    }
}
