/*
 * Drives a fingerprint enrollment dialog: it keeps one capturing sub-view-model per connected
 * scanner and collects approved captures as bitmaps paired with their templates. RefreshFp
 * compares the scanner service's sources with FpList by HardwareId. It starts a
 * ReusableFingerUserControlViewModel for each new scanner and tears down the one for each vanished
 * scanner; device add/remove events re-run it on the UI thread. Each sub-model reports captures
 * through OnImageCapturedEvent to AddCapturedImage, which checks for duplicates outside visitor
 * mode and then stores the decoded image. StopCapturing unhooks and stops every sub-model and the
 * device subscription; Cancel and the finalizer both call it.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Fp;
using NCheck.Core.Service.FP;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;
using NCheck.Core.Resources;
using Application = System.Windows.Application;

namespace Common.UI.ViewModels
{
    public class FingerImagesEnrollUserControlViewModel : BindableBase
    {
        /// <summary>
        /// Supplies the scanner list and the CollectionChanged event. The constructor subscribes to
        /// it, and StopCapturing and the finalizer unsubscribe.
        /// </summary>
        private readonly IFpScannerService _fpService;
        private readonly IRegionManager _regionManager;
        private IEventAggregator eventAggregator;

        /// <summary>
        /// The setter is private and raises no change notification. The value is true only while
        /// AddCapturedImage is running.
        /// </summary>
        public bool IsProcessing { get; private set; }
        public bool IsVisitorRegistration
        {
            get { return _isVisitorRegistration; }
            set
            {
                SetProperty(ref _isVisitorRegistration, value);
            }
        }

        public string MinHeight
        {
            get { return _minHeight; }
            set { SetProperty(ref _minHeight, value); }
        }

        public string FingerViewHeight
        {
            get { return _fingerViewHeight; }
            set { SetProperty(ref _fingerViewHeight, value); }
        }

        public string MinWidth
        {
            get { return _minWidth; }
            set { SetProperty(ref _minWidth, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// Layout sizes are kept as strings so the view can bind "Auto" as well as numbers. Visitor
        /// mode replaces these defaults with 200, 400 and "Auto".
        /// </summary>
        private string _minHeight = "400";
        private string _fingerViewHeight = "400";
        private string _minWidth = "600";
        private ObservableCollection<ReusableFingerUserControlViewModel> reusableFingerCollection;
        private ObservableCollection<Bitmap> _capturedImages;
        private List<IFpScanner> _availableFingerSources;
        private bool _fingerError;
        private string _fpErrorMessage;
        private int _fpCount;
        private bool _isPreviewing;
        private bool _hasImages;
        private string tooltip;
        /// <summary>
        /// Keyed by Bitmap instance, with the fingerprint template for that image as the value.
        /// Every approved capture adds one entry alongside CapturedImages, and DeleteItem removes
        /// both together.
        /// </summary>
        private Dictionary<Bitmap, byte[]> _imageTemaplateData;
        /// <summary>
        /// Re-entrancy guard for RefreshFp: while it is true, a further refresh returns false at
        /// once.
        /// </summary>
        private bool _isRefreshingFpList;
        private bool _isVisitorRegistration;
        private string _title;

        private readonly ClientInfo _clientInfo;
        private string _errorMessage;
        private bool _hasError;
        private Settings _settings;
        private IBiometricMatchingService _biometricMatchingService;

        public ObservableCollection<ReusableFingerUserControlViewModel> ReusableFingerCollection
        {
            get { return reusableFingerCollection; }
            set
            {
                SetProperty(ref reusableFingerCollection, value);

            }
        }

        public ObservableCollection<Bitmap> CapturedImages
        {
            get { return _capturedImages; }
            set { SetProperty(ref _capturedImages, value); }
        }

        public List<IFpScanner> AvailableFingerSources
        {
            get { return _availableFingerSources; }
            set
            {
                SetProperty(ref _availableFingerSources, value);
            }
        }

        /// <summary>
        /// Mirrors the scanners that currently have a sub-view-model. RefreshFp diffs it against
        /// the service's sources by HardwareId.
        /// </summary>
        public ObservableCollection<IFpScanner> FpList
        {
            get;
            set;
        }

        public bool FpError
        {
            get { return _fingerError; }
            set { SetProperty(ref _fingerError, value); }
        }

        public string FpErrorMessage
        {
            get { return _fpErrorMessage; }
            set { SetProperty(ref _fpErrorMessage, value); }
        }

        public int FpCount
        {
            get { return _fpCount; }
            set { SetProperty(ref _fpCount, value); }
        }

        public bool IsPreviewing
        {
            get { return _isPreviewing; }
            set { SetProperty(ref _isPreviewing, value); }
        }

        public bool HasImages
        {
            get { return _hasImages; }
            set { SetProperty(ref _hasImages, value); }
        }

        public string Tooltip
        {
            get { return tooltip; }
            set { SetProperty(ref tooltip, value); }
        }

        public Dictionary<Bitmap, byte[]> ImageTemaplateData
        {
            get { return _imageTemaplateData; }
            set { SetProperty(ref _imageTemaplateData, value); }
        }

        public ICommand ContinueCommand
        {
            get;
            set;
        }

        public ICommand DeleteItemCommand
        {
            get;
            set;
        }

        public ICommand CancelCommand
        {
            get;
            set;
        }

        public ICommand RefreshCommand { get; set; }

        public bool IsRefreshingFpList
        {
            get => _isRefreshingFpList;
            set => SetProperty(ref _isRefreshingFpList, value);
        }
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The whole body sits in one try block. If any step throws, the exception is logged and
        /// the later steps do not run, so collections and subscriptions may be left unset.
        /// </summary>
        public FingerImagesEnrollUserControlViewModel(IRegionManager regionManager, IEventAggregator _eventAggregator, bool isVisitorRegistration = false, string hint = null)
        {
            try
            {
                var container = ContainerLocator.Container;
                _regionManager = regionManager;
                eventAggregator = _eventAggregator;
                _fpService = container.Resolve<IFpScannerService>();

                _settings = container.Resolve<INCheckSettings>().Settings;
                Title = Resource.ENROLLFINGERIMAGES_Str;
                _clientInfo = container.Resolve<ClientInfo>();

                IsVisitorRegistration = isVisitorRegistration;
                // Visitor mode uses a smaller layout, and the title comes from hint. A null hint
                // falls back to the standard enrollment title.
                if (IsVisitorRegistration)
                {
                    MinHeight = "200";
                    MinWidth = "400";
                    FingerViewHeight = "Auto";
                    Title = hint == null ? Resource.ENROLLFINGERIMAGES_Str : hint;
                }

                // Resolved by name. A resolution failure is only logged and leaves the field null;
                // AddCapturedImage calls it only outside visitor registration.
                try
                {
                    _biometricMatchingService = container.Resolve<IBiometricMatchingService>("BiometricMatchingService");
                }
                catch (Exception)
                {
                    Log.Error("Biometric matching service not resolved");
                }

                // Scanner plug/unplug events now trigger RefreshFp until StopCapturing or the
                // finalizer removes this handler.
                _fpService.CollectionChanged += FpDeviceCollectionChanged;

                // These collections must exist before RefreshFp, which adds straight into FpList
                // and ReusableFingerCollection.
                ImageTemaplateData = new Dictionary<Bitmap, byte[]>();
                CapturedImages = new ObservableCollection<Bitmap>();
                FpList = new ObservableCollection<IFpScanner>();
                ReusableFingerCollection = new ObservableCollection<ReusableFingerUserControlViewModel>();
                DeleteItemCommand = new DelegateCommand<object>(DeleteItem);
                CancelCommand = new DelegateCommand(Cancel);

                RefreshFp();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Runs on the finalizer thread. StopCapturing already removes the device handler, so the
        /// next line repeats that removal.
        /// </summary>
        ~FingerImagesEnrollUserControlViewModel()
        {
            StopCapturing();
            _fpService.CollectionChanged -= FpDeviceCollectionChanged;
        }

        /// <summary>
        /// Refreshes the scanner list when a scanner is added or removed.
        /// </summary>
        private void FpDeviceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove trigger a refresh; Replace, Move and Reset are ignored.
            // Dispatcher.Invoke moves RefreshFp onto the UI thread because it changes collections
            // bound to the view. The lambda returns the bool, and that result is discarded.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            return RefreshFp();
                        });
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            return RefreshFp();
                        });
                        break;
                    }
            }
        }

        private void DeleteItem(object obj)
        {
            try
            {
                // Arguments that are not a Bitmap are ignored.
                if (obj is Bitmap sampleToDelete)
                {
                    CapturedImages.Remove(sampleToDelete);
                    // FirstOrDefault on key/value pairs yields a default pair with a null Key when
                    // nothing matches, hence the null check.
                    var keyValuePair = ImageTemaplateData.Where(x => x.Key == sampleToDelete).FirstOrDefault();
                    if (keyValuePair.Key != null)
                    {
                        ImageTemaplateData.Remove(keyValuePair.Key);
                    }
                    // Disposed only after removal from both collections, so neither the view nor
                    // the template map still holds the bitmap.
                    sampleToDelete.Dispose();
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Closes the current active dialog.
        /// </summary>
        public void Cancel()
        {
            try
            {
                StopCapturing();
                // Stops the scanners first, then closes the enclosing dialog with no result
                // parameter.
                DialogHost.CloseDialogCommand.Execute(null, null);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Stops the capturing.
        /// </summary>
        public void StopCapturing()
        {
            try
            {
                // Guards against a constructor that failed before this collection was created.
                if (ReusableFingerCollection != null)
                {
                    foreach (ReusableFingerUserControlViewModel reusableFingerModel in ReusableFingerCollection)
                    {
                        reusableFingerModel.OnImageCapturedEvent -= AddCapturedImage;
                        reusableFingerModel.StopCapturing();
                    }
                }
                // After this, device changes no longer refresh the list, and nothing shown
                // subscribes again.
                _fpService.CollectionChanged -= FpDeviceCollectionChanged;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            finally
            {
                // IsPreviewing is cleared even if stopping a scanner throws.
                IsPreviewing = false;
            }
        }

        #region Refresh

        /// <summary>
        /// Refreshes the fp.
        /// </summary>
        private bool RefreshFp()
        {
            // Example: FpList holds scanners A and B, and the service now reports B and C. added
            // is [C] and removed is [A]. C gets a new sub-model that starts capturing, while A's
            // sub-model is unhooked, stopped and removed. FpList ends as [B, C] and FpCount is 2.
            if (IsRefreshingFpList)
            {
                return false;
            }

            // The error state is reset on every refresh, so the "not detecting" message clears
            // once a scanner reappears.
            IsRefreshingFpList = true;
            FpError = false;
            FpErrorMessage = string.Empty;
            try
            {
                _fpService.RefreshSources();
                var sourceList = _fpService.GetSources();
                var added = sourceList.Where(x => !FpList.Any(y => x.HardwareId == y.HardwareId)).ToList();
                var removed = FpList.Where(x => !sourceList.Any(y => y.HardwareId == x.HardwareId)).ToList();

                // Only FINGER peripherals from the registration settings are considered. A scanner
                // whose HardwareId matches no PeripheralCode gets a null Peripheral.
                var peripherals = _settings.RegistrationInfo.DeviceInfo.Peripherals.Where(x => x.PeripheralType == PeripheralType.FINGER).ToList();

                foreach (var fp in added)
                {
                    var matchedPeripheral = peripherals.Where(x => x.PeripheralCode == fp.HardwareId).FirstOrDefault();
                    FpList.Add(fp);
                    ReusableFingerUserControlViewModel reusableFingerModel = new ReusableFingerUserControlViewModel(_regionManager, eventAggregator);
                    // The handler is attached before StartCapturing, so a capture from this
                    // scanner reaches AddCapturedImage.
                    reusableFingerModel.OnImageCapturedEvent += AddCapturedImage;
                    reusableFingerModel.Peripheral = matchedPeripheral;
                    reusableFingerModel.CurrentFinger = fp;
                    // This flag is set on the shared scanner object itself, not only on the
                    // sub-model.
                    reusableFingerModel.CurrentFinger.isCaptureForEnroll = true;
                    reusableFingerModel.StartCapturing();
                    ReusableFingerCollection.Add(reusableFingerModel);
                }

                foreach (var remFp in removed)
                {
                    // A removed scanner with no matching sub-model is still dropped from FpList.
                    var item = ReusableFingerCollection.Where(x => x.CurrentFinger.HardwareId == remFp.HardwareId).FirstOrDefault();
                    if (item != null)
                    {
                        item.OnImageCapturedEvent -= AddCapturedImage;
                        item.StopCapturing();
                        ReusableFingerCollection.Remove(item);
                    }
                    FpList.Remove(remFp);
                }

                // With zero scanners, the view shows the "not detecting" message and FpError is
                // set.
                if (FpList.Count < 1)
                {
                    FpErrorMessage = Resource.FingerScannerNotDetecting_Str;
                    FpError = true;
                }

                FpCount = FpList.Count;
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return false;
            }
            finally
            {
                // Released in finally so that an exception during a refresh cannot lock out later
                // refreshes.
                IsRefreshingFpList = false;
            }
        }
        #endregion Refresh

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public bool HasError
        {
            get => _hasError;
            set => SetProperty(ref _hasError, value);
        }
        /// <summary>
        /// Gets or sets the person ID.
        /// </summary>
        /// <value>
        /// The person ID.
        /// </value>
        public long PersonID { get; set; }

        /// <summary>
        /// Handles one capture from a sub-model. Only the first entry of EventIdData is used, for
        /// both the raw image and the template.
        /// </summary>
        private void AddCapturedImage(BiometricResultEventArgs eventArgs, ReusableFingerUserControlViewModel ctrl)
        {
            try
            {
                IsProcessing = true;
                HasError = false;
                ErrorMessage = string.Empty;
                ImageConverter _imgConvert = new ImageConverter();

                // The candidate record carries PersonID and is marked pending enrollment; the
                // matching service uses it to test for duplicates.
                AuthenticationData authenticationData = new AuthenticationData
                {
                    Image = eventArgs.EventIdData[0].RawData,
                    Template = eventArgs.EventIdData[0].TemplateData,
                    Modality = BiometricType.FINGER,
                    Person = null,
                    PersonID = PersonID,
                    Status = AuthenticationDataStatus.PENDING_ENROLLMENT
                };
                // Visitor registrations skip the duplicate check and are always approved.
                var approved = true;
                if (!IsVisitorRegistration)
                {
                    approved = _biometricMatchingService.CanAssignAuthenticationData(authenticationData);
                }

                if (approved)
                {
                    Bitmap img;
                    // Image.FromStream needs its stream kept open for the image's lifetime.
                    // Copying into a new Bitmap lets the stream and the decoded image both be
                    // disposed here.
                    using (var ms = new MemoryStream(eventArgs.EventIdData[0].RawData))
                    {
                        using (var decoded = Image.FromStream(ms))
                        {
                            img = new Bitmap(decoded);
                        }
                    }
                    // Each approved capture is a new Bitmap instance, so the dictionary key added
                    // next is unique.
                    CapturedImages.Add(img);
                    ImageTemaplateData.Add(img, eventArgs.EventIdData[0].TemplateData);

                    HasImages = true;
                }
                else
                {
                    // A rejected capture stores nothing and shows the duplicate message.
                    HasError = true;
                    ErrorMessage = Resource.FingerRejectedDuplicateFound;
                }

            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            finally
            {
                IsProcessing = false;
                // The sub-model is notified in every outcome: approved, rejected or after an
                // exception.
                ctrl?.SetResult(true, false);
                // Visitor mode takes a single capture: the dialog closes after any capture event,
                // whether or not it was approved.
                if (IsVisitorRegistration)
                {
                    try
                    {
                        // Passes this view model as the close parameter, so whoever opened the
                        // dialog receives it as the result.
                        DialogHost.CloseDialogCommand.Execute(this, null);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                }
            }
        }
    }
}
