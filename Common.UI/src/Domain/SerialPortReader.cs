/*
 * Reads scan strings from a serial scanner and raises OnScanCompleted with the scanner and the
 * cleaned text. StartReading builds the port from the scanner's settings on its first call,
 * reopens the port if it has been closed, and writes a fixed command after each open. Data
 * handling runs on the serial port's event thread: it reads a line, or whatever is buffered,
 * strips the framing and line-break characters, and raises the event when text remains.
 * StopReading detaches the handler and closes the port; the finalizer also calls it.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using System;
using System.Reflection;

namespace Common.UI.Domain
{
    internal class SerialPortReader
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ASCII start and end-of-text control characters, removed wherever they appear in the
        /// received text.
        /// </summary>
        const string START_OF_TEXT = "\u0002";
        const string END_OF_TEXT = "\u0003";

        System.IO.Ports.SerialPort _serialPort;

        public event Action<SerialScanner, string> OnScanCompleted;

        SerialScanner _serialScanner;

        public SerialPortReader(SerialScanner serialScanner)
        {
            _serialScanner = serialScanner;
        }

        ~SerialPortReader()
        {
            StopReading();
        }

        public void StartReading()
        {
            try
            {
                // The port object is created once and reused, so a StartReading after StopReading
                // reopens the same port with the same settings.
                if (_serialPort == null)
                {
                    _serialPort = new System.IO.Ports.SerialPort(_serialScanner.ComPort,
                                                                 _serialScanner.BaudRate,
                                                                 _serialScanner.Parity,
                                                                 _serialScanner.DataBits,
                                                                 _serialScanner.StopBits);
                    _serialPort.Handshake = System.IO.Ports.Handshake.None;
                    _serialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(sp_DataReceived);
                    // With a 500 ms timeout, a ReadLine that sees no newline throws
                    // TimeoutException, and the handler below falls back to ReadExisting.
                    _serialPort.ReadTimeout = 500;
                    _serialPort.WriteTimeout = 500;
                    _serialPort.Open();
                    _serialPort.Write("SI\r\n");
                }
                else if (!_serialPort.IsOpen)
                {
                    _serialPort.Open();
                    _serialPort.Write("SI\r\n");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
           
        }

        void sp_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            try
            {
                // The short pause lets the rest of a scan arrive before reading, so one scan is
                // less likely to split across two reads.
                System.Threading.Thread.Sleep(100);
                string str = _serialPort.ReadLine();
                OnDataReadFinished(str);
            }
            catch (TimeoutException)
            {
                string str = _serialPort.ReadExisting();
                OnDataReadFinished(str);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void OnDataReadFinished(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                s = s.Replace(START_OF_TEXT, string.Empty);
                s = s.Replace(END_OF_TEXT, string.Empty);
                s = s.Replace("\r", string.Empty);
                s = s.Replace("\n", string.Empty);
                if (!string.IsNullOrEmpty(s))
                {
                    OnScanCompleted.Invoke(_serialScanner, s);
                }                
            }
        }

        public void StopReading()
        {
            try
            {
                if (_serialPort != null) {

                    // Removing a new delegate instance works because delegate equality compares
                    // the target and the method, so this detaches the handler added in
                    // StartReading.
                    _serialPort.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(sp_DataReceived);
                    _serialPort.Close();

                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
