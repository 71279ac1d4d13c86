/*
 * Serializable, bindable settings for one serial-attached scanner: its id, name, kind and port
 * parameters. Every setter except HardwareId goes through SetProperty and raises change
 * notification only when the value actually changes. HardwareId is generated once in the
 * constructor, and its setter raises no notification.
 */
using Prism.Mvvm;
using System;
using System.IO.Ports;

namespace NCheck.Core.Model
{
    [Serializable]
    public class SerialScanner : BindableBase
    {
        private string hardwareId;
        private string name;
        private PeripheralType type;
        private string comPort;
        private int baudRate;
        private Parity parity;
        private int dataBits;
        private StopBits stopBits;

        public string HardwareId { get => hardwareId; set => hardwareId = value; }
        public string Name { get => name; set => SetProperty(ref name, value); }
        public PeripheralType Type { get => type; set => SetProperty(ref type, value); }
        public string ComPort { get => comPort; set => SetProperty(ref comPort, value); }
        public int BaudRate { get => baudRate; set => SetProperty(ref baudRate, value); }
        public Parity Parity { get => parity; set => SetProperty(ref parity, value); }
        public int DataBits { get => dataBits; set => SetProperty(ref dataBits, value); }
        public StopBits StopBits { get => stopBits; set => SetProperty(ref stopBits, value); }

        public SerialScanner()
        {
            // Next(1000, 10000) returns 1000 to 9999, which always has four digits, so PadLeft
            // never pads. One result is "SERIAL_SCANNER_4821". Nothing here makes ids unique
            // across instances.
            hardwareId = "SERIAL_SCANNER_" + new Random().Next(1000, 10000).ToString().PadLeft(4, '0');
        }
    }
}
