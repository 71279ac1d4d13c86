/*
 * Wraps one Neurotec finger scanner as a capture source. StartCapture runs a background worker
 * that keeps creating templates until a flag is cleared. Each successful capture raises
 * OnImageCaptured with JPEG image bytes and template bytes, and failures other than timeout raise
 * NotifyMessage. StopCapture clears the flag, cancels the pending capture and waits up to two
 * seconds for the worker's completion handler to signal a reset event. Dispose stops capture first
 * and then disposes the client.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service.FP;
using NCheck.Core.Util;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Devices;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace TorlaRen.Service.Fp
{
    public class NdmFpScanner : IFpScanner
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Starts unsignalled, is set by CaptureCompleted when the worker exits, and is awaited by
        /// StopCapture.
        /// </summary>
        private AutoResetEvent _resetEvent = new AutoResetEvent(false);

        private NBiometricClient _client;

        private DateTime _previousFrameTime = DateTime.MinValue;
        private BackgroundWorker _worker;
        /// <summary>
        /// Loop condition for the worker. StartCapture sets it, and StopCapture and Dispose clear
        /// it, so the loop ends after the attempt that is running.
        /// </summary>
        private bool _canContinueCapturing;

        public string Name => _client.FingerScanner.DisplayName;

        public bool isCaptureForEnroll { get; set; }

        public event EventHandler<BiometricResultEventArgs> OnImageCaptured;

        public event Action<string, int> NotifyMessage;

        public NdmFpScanner(NFingerScanner scanner)
        {
            _client = new NBiometricClient { UseDeviceManager = false, FingerScanner = scanner };
            _client.FingerScanner = scanner;
            _worker = new BackgroundWorker();
            _worker.DoWork += CaptureFromScanner;
            _worker.WorkerSupportsCancellation = true;
            _worker.RunWorkerCompleted += CaptureCompleted;
        }

        public string HardwareId => _client.FingerScanner.Id;

        public PeripheralType PeripheralType => PeripheralType.FINGER;

        public BindableBase ViewModel { get; set; }

        /// <summary>
        /// The client is disposed only after StopCapture returns, which is at most about two
        /// seconds after the worker was cancelled.
        /// </summary>
        public void Dispose()
        {
            _canContinueCapturing = false;
            StopCapture();
            _client.Dispose();
        }

        /// <summary>
        /// Returns true when the worker starts or is already running, and false only if starting
        /// throws. The flag is set first so the new loop does not exit at once.
        /// </summary>
        public bool StartCapture()
        {
            _canContinueCapturing = true;
            try
            {
                StartScanner();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void StartScanner()
        {
            // A call while the worker is running does nothing, because RunWorkerAsync throws on a
            // busy worker.
            if (!_worker.IsBusy)
                _worker.RunWorkerAsync();
        }

        private void UpdateCaptureSettings()
        {
            if (_client != null)
            {
                byte score = 50;
                // Enrollment and ordinary capture read different setting keys. For example, "70"
                // gives a threshold of 70. "abc", "300" or a missing setting leave the default of
                // 50, because byte parsing fails or is skipped.
                var scoreVal = DeviceSettingsUtils.GetValueFor(isCaptureForEnroll ? ServiceSettingKey.ENROLLMENT_FINGER_QUALITY : ServiceSettingKey.FINGER_QUALITY);
                if (scoreVal != null)
                {
                    score = byte.TryParse(scoreVal.Value, out var parsed) ? parsed : score;
                }
                _client.FingersQualityThreshold = score;
            }
            else
                Log.Error($"{Name}, Biometric client is not initialized.");
        }

        private void CaptureFromScanner(object sender, DoWorkEventArgs e)
        {
            // Settings are read once per worker run, so a change to isCaptureForEnroll takes
            // effect only after capture is stopped and started again.
            UpdateCaptureSettings();

            while (_canContinueCapturing)
            {
                // A fresh subject and finger are built for each attempt and disposed at the end of
                // it.
                using (var subject = new NSubject())
                using (var finger = new NFinger() { Position = NFPosition.Unknown })
                {
                    subject.Fingers.Add(finger);

                    try
                    {
                        // Blocks until the scanner yields a template, the attempt times out, or
                        // Cancel is called.
                        var status = _client.CreateTemplate(subject);

                        if (status == NBiometricStatus.Ok)
                        {
                            try
                            {
                                var args = new BiometricResultEventArgs()
                                {
                                    EventIdData = new List<EventIdData>(),
                                    Result = BiometricResult.Extracted
                                };
                                foreach (NFinger fngr in subject.Fingers)
                                {
                                    // Only fingers with exactly one object that carries a template
                                    // are reported. The event is still raised if the list stays
                                    // empty.
                                    if (fngr.Objects.Count == 1 && fngr.Objects[0].Template != null)
                                    {
                                        using (var data = fngr.Image.Save(Neurotec.Images.NImageFormat.Jpeg))
                                        using (var templateData = fngr.Objects[0].Template.Save())
                                        {
                                            args.EventIdData.Add(new EventIdData()
                                            {
                                                RawData = data.ToArray(),
                                                TemplateData = templateData.ToArray(),
                                                PeripheralType = PeripheralType
                                            });
                                        }
                                    }
                                }
                                // Handlers run on the thread pool, so a slow subscriber does not
                                // delay the next capture. args is a new object for each capture.
                                System.Threading.Tasks.Task.Run(() => OnImageCaptured?.Invoke(this, args));
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex);
                                NotifyMessage?.Invoke(ex.Message, (int)status);
                            }
                        }
                        else if (status != NBiometricStatus.Timeout) // Timeout is thrown by default
                        {
                            // Timeouts are left out so that an idle scanner stays quiet. Other
                            // statuses are sent as the enum's type name with the numeric status.
                            NotifyMessage?.Invoke(nameof(NBiometricStatus), (int)status);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only Neurotec exceptions are reported, with their code. Any other
                        // exception is dropped and the loop carries on.
                        if (ex is Neurotec.INeurotecException)
                        {
                            var ntExeption = ex as Neurotec.INeurotecException;
                            if (ntExeption != null)
                            {
                                NotifyMessage?.Invoke(ex.Source, ntExeption.Code);
                            }
                        }
                    }
                    finally
                    {
                        try
                        {
                            // Each attempt ends with a cancel whose exceptions are ignored, so
                            // cleanup cannot end the loop.
                            _client.Cancel();
                        }
                        catch (Exception) { }
                    }
                }
            }
        }

        /// <summary>
        /// Set local reset event once capturing completed.
        /// </summary>
        private void CaptureCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
              _resetEvent.Set();
            }
            catch (Exception)
            { }
        }

        public void StopCapture()
        {
            try
            {
                _canContinueCapturing = false;
                // The wait happens only while the worker is running. Cancel unblocks
                // CreateTemplate so that the loop sees the cleared flag. After 2000 ms the wait
                // returns even if the worker has not finished.
                if (_worker.IsBusy)
                { 
                    _client.Cancel();
                    _resetEvent.WaitOne(2000);
                }
            }
            catch (Exception)
            { }
        }
    }
}
