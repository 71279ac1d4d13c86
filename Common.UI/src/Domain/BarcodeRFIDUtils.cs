/*
 * Looks up barcode and RFID peripherals in the shared application data list. One method matches
 * serial devices by port number and the other matches any device by its hardware code. Both scan
 * the list in order and return the first match, or null when the list is null or nothing matches.
 */
using NCheck.Core.Model;
using NCheck.Core.Util;
using System.Collections.Generic;

namespace Common.UI.Domain
{
    public static class BarcodeRFIDUtils
    {
        public static Peripheral GetDeviceBySerialPort(int port, Settings settings)
        {
            Peripheral foundPeripheral = null;
            List<Peripheral> peripheralList = CommonAppDataHelper.GetCommonAppData().BarcodeAndRFIDPeripherals;

            if (peripheralList != null)
            {
                foreach (Peripheral peripheral in peripheralList)
                {
                    // A serial device matches when its CurrentMediaFormatId equals the requested
                    // port. A non-serial peripheral is skipped even if that id happens to be the
                    // same.
                    if ((peripheral.CommInterface == CommunicationType.Serial) && (peripheral.CurrentMediaFormatId == port))
                    {
                        foundPeripheral = peripheral;
                        break;
                    }
                }
            }

            return foundPeripheral;
        }

        public static Peripheral GetPeripheralByHardwareId(string id, Settings settings)
        {
            Peripheral foundPeripheral = null;
            List<Peripheral> peripheralList = CommonAppDataHelper.GetCommonAppData().BarcodeAndRFIDPeripherals;

            if (peripheralList != null)
            {
                foreach (Peripheral peripheral in peripheralList)
                {
                    // Plain string equality, so the match is case-sensitive and a null id matches
                    // a peripheral whose code is also null.
                    if (peripheral.PeripheralCode == id)
                    {
                        foundPeripheral = peripheral;
                        break;
                    }
                }
            }

            return foundPeripheral;
        }
    }
}
