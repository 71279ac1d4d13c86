/*
 * Wraps one iris scanner device so the application can capture iris images and templates
 * continuously. StartCapture subscribes to preview frames and starts a background worker. The
 * worker loops, building a fresh subject on each attempt and blocking in CreateTemplate until the
 * device returns a status. Successful captures are packed as JPEG image bytes plus template bytes
 * and raised through OnImageCaptured on a thread-pool task, while non-routine failures go out
 * through NotifyMessage with a numeric code. The loop runs while _canContinueCapturing is true;
 * StopCapture clears that flag, cancels the client and waits on _resetEvent, which the worker's
 * completion handler sets.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Iris;
using NCheck.Core.Util;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Devices;
using Neurotec.Images;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace NdmIrisModule.Service.Iris
{
    public class NdmIrisScanner : IIrisScanner, ICaptureDevice
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The client's own device manager is disabled, so it only talks to the scanner passed into
        /// the constructor.
        /// </summary>
        private NBiometricClient _client;
        private BackgroundWorker _worker;
        /// <summary>
        /// Signalled by CaptureCompleted when the worker exits; StopCapture waits on it so a stop
        /// returns once the loop has ended or two seconds have passed.
        /// </summary>
        private AutoResetEvent _resetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Loop flag for CaptureFromScanner: set by StartCapture and cleared by StopCapture,
        /// Dispose and the finalizer.
        /// </summary>
        private bool _canContinueCapturing;
        private DateTime _previousFrameTime = DateTime.MinValue;
        /// <summary>
        /// Holds an enum name normalised by the CurrentPosition setter, or null to let the getter
        /// pick a default from the device.
        /// </summary>
        private string _currentPosition;

        public event EventHandler<BiometricResultEventArgs> OnImageCaptured;
        public event Action<string, int> NotifyMessage;
        public event EventHandler<byte[]> OnCapturePreview;

        public string Name => _client.IrisScanner.DisplayName;
        public bool isCaptureForEnroll { get; set; }

        public NdmIrisScanner(NIrisScanner scanner)
        {
            _client = new NBiometricClient
            {
                UseDeviceManager = false,
                IrisScanner = scanner,
            };

            _worker = new BackgroundWorker();
            _worker.DoWork += new DoWorkEventHandler(CaptureFromScanner);
            _worker.WorkerSupportsCancellation = true;
            // The completion handler releases a caller blocked in StopCapture.
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CaptureCompleted);
        }

        public List<string> SupportedPositions =>
            new List<string>(_client.IrisScanner.GetSupportedPositions().Select(x => x.ToString()));

        /// <summary>
        /// The getter prefers the stored position, then Both if the device supports it, then the
        /// first supported position, else Unknown. For example, a device reporting only Left and
        /// Right with nothing stored yields whichever of the two is listed first.
        /// </summary>
        public string CurrentPosition
        {
            get
            {
                if (_currentPosition != null)
                {
                    return _currentPosition;
                }

                var supportedPositions = _client.IrisScanner.GetSupportedPositions();
                if (supportedPositions.Contains(NEPosition.Both))
                {
                    return NEPosition.Both.ToString();
                }
                else if (supportedPositions.Count() > 0)
                {
                    return supportedPositions.First().ToString();
                }
                else
                {
                    return NEPosition.Unknown.ToString();
                }
            }
            set
            {
                if (value != null)
                {
                    // Parsing ignores case, so "both" is stored as "Both"; a string that is not an
                    // NEPosition name is ignored without cancelling anything.
                    if (Enum.TryParse(value, true, out NEPosition result))
                    {
                        _currentPosition = result.ToString();
                        // Cancelling aborts the capture in progress so the worker's next iteration
                        // rebuilds the iris with the new position.
                        CancelCurrentCapture();
                    }
                }
                else
                {
                    _currentPosition = null;
                    CancelCurrentCapture();
                }
            }
        }

        private void CancelCurrentCapture()
        {
            // Cancel is queued on the dispatcher of the calling thread rather than run inline.
            Dispatcher.CurrentDispatcher.InvokeAsync(() =>
            {
                _client.IrisScanner.Cancel();
            });
        }

        private void CapturePreview(object sender, NBiometricDeviceCapturePreviewEventArgs e)
        {
            try
            {
                // The preview frame is re-encoded as JPEG; a non-iris biometric or a missing image
                // lands in the catch and is only logged.
                using var irisBuffer = (e.Biometric as NIris).Image.Save(NImageFormat.Jpeg);

                if (OnCapturePreview != null)
                {
                    // Bytes are copied out before the buffer is disposed at the end of the method.
                    // Handlers run on a thread-pool task so slow listeners do not stall the
                    // device's preview callback.
                    var preview = irisBuffer.ToArray();
                    System.Threading.Tasks.Task.Run(() => OnCapturePreview?.Invoke(this, preview));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// The finalizer stops the loop, detaches the preview handler and cancels the client and
        /// the worker, then disposes the client even if those steps threw.
        /// </summary>
        ~NdmIrisScanner()
        {
            try
            {
                _canContinueCapturing = false;
                _client.IrisScanner.CapturePreview -= CapturePreview;
                _client.Cancel();
                _worker.CancelAsync();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                _client?.Dispose();
            }
        }

        public string HardwareId => _client.IrisScanner.Id;

        public PeripheralType PeripheralType => PeripheralType.IRIS;

        public BindableBase ViewModel { get; set; }

        /// <summary>
        /// Stopping first means the worker has been asked to stop, and given up to two seconds,
        /// before the client is disposed; the finalizer's repeat teardown is then suppressed.
        /// </summary>
        public void Dispose()
        {
            _canContinueCapturing = false;
            StopCapture();
            _client?.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns false only when subscribing or starting throws; if the worker is already
        /// running, the busy case is logged and true is still returned.
        /// </summary>
        public bool StartCapture()
        {
            _canContinueCapturing = true;
            try
            {
                _client.IrisScanner.CapturePreview += CapturePreview;
                StartScanner();
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        private void StartScanner()
        {
            if (!_worker.IsBusy)
            {
                _worker.RunWorkerAsync();
            }
            else
            {
                Log.Error($"{Name}, Capture thread is busy.");
            }
        }

        private void UpdateCaptureSettings()
        {
            if (_client != null)
            {
                // The key depends on isCaptureForEnroll when the worker starts, so changing that
                // flag affects the next StartCapture, not a loop already running; 0x30 is the
                // default value passed to the settings lookup.
                byte newThreshold = DeviceSettingsUtils.GetValueAndCovertFor<byte>(
                    isCaptureForEnroll ? ServiceSettingKey.ENROLLMENT_IRIS_QUALITY : ServiceSettingKey.IRIS_QUALITY, (byte)0x30);
                _client.IrisesQualityThreshold = newThreshold;
                _client.IrisesExtractionScenario = NExtractionScenario.Boosted;
            }
            else
            {
                Log.Error($"{Name}, Biometric client is not initialized.");
            }
        }

        private void CaptureFromScanner(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Naming the thread makes the capture worker identifiable in a debugger.
                Thread.CurrentThread.Name = "IrisScanner";
                UpdateCaptureSettings();

                while (_canContinueCapturing)
                {
                    // Subject and iris are disposed at the end of each iteration, so every capture
                    // attempt starts from a fresh subject.
                    using var subject = new NSubject();
                    using var iris = new NIris
                    {
                        Position = NEPosition.Unknown
                    };
                    subject.Irises.Add(iris);

                    // The position starts as Unknown, becomes Both when supported, and is finally
                    // overridden by CurrentPosition, whose getter applies the same preference
                    // unless a position was set explicitly.
                    var positions = _client.IrisScanner?.GetSupportedPositions();
                    if (positions != null && positions.Contains(NEPosition.Both))
                        iris.Position = NEPosition.Both;

                    if (CurrentPosition != null && Enum.TryParse(CurrentPosition, true, out NEPosition position))
                        iris.Position = position;

                    // Blocks until the device captures and extracts, times out, or is cancelled by
                    // StopCapture or a position change.
                    var status = _client.CreateTemplate(subject);
                    if (status == NBiometricStatus.Ok)
                    {
                        try
                        {
                            var args = new BiometricResultEventArgs
                            {
                                EventIdData = new List<EventIdData>(),
                                Result = BiometricResult.Extracted
                            };

                            foreach (var item in subject.Irises)
                            {
                                // Only irises with exactly one detected object that produced a
                                // template are reported, so args can carry an empty list even with
                                // an Ok status.
                                if (item.Objects.Count == 1 && item.Objects[0].Template != null)
                                {
                                    using var irisBuffer = item.Image.Save(NImageFormat.Jpeg);
                                    using var bufferTemplate = item.Objects[0].Template.Save();
                                    args.EventIdData.Add(new EventIdData
                                    {
                                        RawData = irisBuffer.ToArray(),
                                        TemplateData = bufferTemplate.ToArray(),
                                        PeripheralType = PeripheralType.IRIS,
                                    });
                                }
                            }
                            // Handlers run on a thread-pool task so the loop can start the next
                            // capture right away.
                            System.Threading.Tasks.Task.Run(() => OnImageCaptured?.Invoke(this, args));
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                            // Packaging failures are reported with the exception message and the
                            // Ok status code.
                            NotifyMessage?.Invoke(ex.Message, (int)status);
                        }
                    }
                    else if (status != NBiometricStatus.BadObject && status != NBiometricStatus.Timeout)
                    {
                        NotifyMessage?.Invoke("NBiometricStatus", (int)status);
                    }
                    // The short pause between attempts keeps a failing device from being polled in
                    // a tight loop.
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop; library exceptions also report their error code,
                // while others are only logged.
                Log.Error(ex);
                if (ex is Neurotec.INeurotecException e1)
                {
                    NotifyMessage?.Invoke(ex.Source, e1.Code);
                }
            }
            finally
            {
                try
                {
                    // The client is cancelled on every exit path so no capture is left running
                    // after the worker stops.
                    _client.Cancel();
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
        }

        private void CaptureCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                _resetEvent.Set();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Order matters here: the client is cancelled to unblock CreateTemplate, the flag is
        /// cleared so the loop exits, then the caller waits up to 2000 ms for CaptureCompleted's
        /// signal and returns anyway on timeout.
        /// </summary>
        public void StopCapture()
        {
            try
            {
                _client.IrisScanner.CapturePreview -= CapturePreview;
                _client.Cancel();
                _canContinueCapturing = false;

                if (_worker.IsBusy)
                {
                    _worker.CancelAsync();
                    _resetEvent.WaitOne(2000);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
