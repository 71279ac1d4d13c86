/*
 * Fixed option lists for configuring serial scanners: scanner kinds, baud rates, parity modes,
 * stop bits with display labels, data bit counts and COM port names. Each type subclasses List and
 * fills itself in its constructor, so every new instance is a separate, mutable copy of the
 * options. ComPortList is the only one that asks the operating system. It falls back to
 * placeholder names when no port is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NCheck.Core.Model
{
    public class ScannerType : List<PeripheralType>
    {
        public ScannerType()
        {
            this.Add(PeripheralType.RFID);
            this.Add(PeripheralType.BARCODE);
        }
    }

    public class BaudRateList : List<int>
    {
        public BaudRateList()
        {
            Add(4800);
            Add(9600);
            Add(19200);
            Add(38400);
            Add(57600);
            Add(115200);
            Add(230400);
        }
    }

    public class ParityList : List<System.IO.Ports.Parity>
    {
        public ParityList()
        {
            Add(System.IO.Ports.Parity.None);
            Add(System.IO.Ports.Parity.Odd);
            Add(System.IO.Ports.Parity.Even);
            Add(System.IO.Ports.Parity.Mark);
            Add(System.IO.Ports.Parity.Space);
        }
    }

    /// <summary>
    /// Each entry pairs a StopBits value with its text label. The order is One, Two, OnePointFive,
    /// so list order is not numeric order, and StopBits.None is not offered.
    /// </summary>
    public class StopBitsList : List<System.Collections.Generic.KeyValuePair<System.IO.Ports.StopBits, string>>
    {
        public StopBitsList()
        {
            Add(new System.Collections.Generic.KeyValuePair<System.IO.Ports.StopBits, string>(System.IO.Ports.StopBits.One, "1"));
            Add(new System.Collections.Generic.KeyValuePair<System.IO.Ports.StopBits, string>(System.IO.Ports.StopBits.Two, "2"));
            Add(new System.Collections.Generic.KeyValuePair<System.IO.Ports.StopBits, string>(System.IO.Ports.StopBits.OnePointFive, "1.5"));
        }
    }

    public class DataBitsList : List<int>
    {
        public DataBitsList()
        {
            Add(5);
            Add(6);
            Add(7);
            Add(8);
        }
    }

    public class ComPortList : List<string>
    {
        public ComPortList()
        {
            // Starting with an empty list means the finally block sees Count 0 when GetPortNames
            // throws before the assignment.
            List<string> comPortList = new List<string>();
            try
            {
                comPortList = System.IO.Ports.SerialPort.GetPortNames().ToList();
                // The invariant-culture comparison compares character by character, not by port
                // number: "COM10" sorts before "COM2" because '1' comes before '2'.
                comPortList.Sort(StringComparer.InvariantCulture);
                foreach (string s in comPortList)
                {
                    this.Add(s);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The check reads the local list rather than this. The four placeholder names are
                // therefore added both when the OS reports no ports and when the lookup throws.
                if (comPortList.Count == 0)
                {
                    Add("COM 1");
                    Add("COM 2");
                    Add("COM 3");
                    Add("COM 4");
                }
            }
        }
    }
}
