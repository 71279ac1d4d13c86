/*
 * Drives an iris enrollment dialog: it keeps a list of connected iris scanners in step with the
 * iris service, runs one capture control at a time on the scanner picked by an index, and collects
 * the images and templates that control reports. RefreshIris is the hub: the constructor, the
 * refresh and switch commands and device add/remove notifications all call it. It matches IrisList
 * to the service's sources by HardwareId and starts a new capture control when none is running.
 * Each captured result is checked by the biometric matching service unless this is visitor
 * registration. Accepted results are decoded into a Bitmap that is shown in CapturedImages and
 * also used as the key for its template in ImageTemaplateData. Cancel, the finalizer and the
 * visitor close path detach the CollectionChanged handler.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Service.Iris;
using NCheck.Core.Util;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Application = System.Windows.Application;
using CancelEventArgs = System.ComponentModel.CancelEventArgs;
using Bitmap = System.Drawing.Bitmap;
using Drawing = System.Drawing;
using System.Collections.Specialized;
using Prism.Commands;
using MaterialDesignThemes.Wpf;

namespace Common.UI.ViewModels
{
    public class IrisImagesEnrollUserControlViewModel : BindableBase
    {
        private readonly IIrisService _irisService;
        private readonly IRegionManager _regionManager;
        private IEventAggregator eventAggregator;
        /// <summary>
        /// Position in IrisList of the scanner to open next; SwitchIris advances it cyclically and
        /// RefreshIris falls back to 0 when it points past the end.
        /// </summary>
        private int _currentIrisIndex = default;
        /// <summary>
        /// Holds at most one capture control, since RefreshIris adds one only when the collection
        /// is empty; SwitchIris treats index 0 as the active control.
        /// </summary>
        private ObservableCollection<ReusableIrisUserControlViewModel> reusableIrisCollection;

        public ObservableCollection<ReusableIrisUserControlViewModel> ReusableIrisCollection
        {
            get => reusableIrisCollection;
            set => SetProperty(ref reusableIrisCollection, value);
        }
        private IIrisScanner currentIris;

        public IIrisScanner CurrentIris
        {
            get => currentIris;
            set => SetProperty(ref currentIris, value);
        }
        private ObservableCollection<Bitmap> _capturedImages;

        public ObservableCollection<Bitmap> CapturedImages
        {
            get => _capturedImages;
            set => SetProperty(ref _capturedImages, value);
        }
        private List<IIrisScanner> _availableIrisSources;

        public List<IIrisScanner> AvailableIrisSources
        {
            get => _availableIrisSources;
            set => SetProperty(ref _availableIrisSources, value);
        }

        /// <summary>
        /// Scanners currently known, kept in step with the service sources by HardwareId in
        /// RefreshIris; as a plain auto-property, replacing it raises no change notification.
        /// </summary>
        public ObservableCollection<IIrisScanner> IrisList { get; set; }

        private bool _irisError;

        public bool IrisError
        {
            get => _irisError;
            set => SetProperty(ref _irisError, value);
        }

        private string _irisErrorMessage;

        public string IrisErrorMessage
        {
            get => _irisErrorMessage;
            set => SetProperty(ref _irisErrorMessage, value);
        }

        private int _irisCount;

        /// <summary>
        /// Copy of IrisList.Count after each successful refresh; SwitchIrisCommand observes it, so
        /// switching is enabled only with two or more scanners.
        /// </summary>
        public int IrisCount
        {
            get => _irisCount;
            set => SetProperty(ref _irisCount, value);
        }

        private bool _isPreviewing;

        public bool IsPreviewing
        {
            get => _isPreviewing;
            set => SetProperty(ref _isPreviewing, value);
        }

        private bool _hasImages;

        public bool HasImages
        {
            get => _hasImages;
            set => SetProperty(ref _hasImages, value);
        }
        /// <summary>
        /// Maps each displayed Bitmap instance to its template bytes; Bitmap keys compare by
        /// reference, so a lookup needs the same object that is held in CapturedImages.
        /// </summary>
        private Dictionary<Bitmap, byte[]> _imageTemaplateData;

        public Dictionary<Bitmap, byte[]> ImageTemaplateData
        {
            get => _imageTemaplateData;
            set => SetProperty(ref _imageTemaplateData, value);
        }

        public ICommand ContinueCommand { get; set; }

        public ICommand DeleteItemCommand { get; set; }

        public ICommand CancelCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand SwitchIrisCommand { get; set; }
        /// <summary>
        /// Reentrancy guard for RefreshIris; a call made while it is true returns false and changes
        /// nothing.
        /// </summary>
        private bool _isRefreshingIrisList;

        public bool IsRefreshingIrisList
        {
            get => _isRefreshingIrisList;
            set => SetProperty(ref _isRefreshingIrisList, value);
        }

        /// <summary>
        /// Resolved by the name BiometricMatchingService; AddCapturedImage consults it only when
        /// IsVisitorRegistration is false.
        /// </summary>
        private IBiometricMatchingService _biometricMatchingService;
        public bool IsVisitorRegistration { get => _isVisitorRegistration; set => SetProperty(ref _isVisitorRegistration, value); }
        public string MinHeight { get => _minHeight; set => SetProperty(ref _minHeight, value); }
        public string IrisViewHeight { get => _irisViewHeight; set => SetProperty(ref _irisViewHeight, value); }
        public string MinWidth { get => _minWidth; set => SetProperty(ref _minWidth, value); }
        /// <summary>
        /// True only while AddCapturedImage runs; the auto-property raises no change notification.
        /// </summary>
        public bool IsProcessing { get; private set; }

        /// <summary>
        /// Layout sizes are strings for binding; visitor registration shrinks them and sets
        /// IrisViewHeight to Auto.
        /// </summary>
        private string _minHeight = "400";
        private string _irisViewHeight = "480";
        private string _minWidth = "600";
        private bool _isVisitorRegistration;
        private ClientInfo _clientInfo;
        /// <summary>
        /// Resolves services from the Prism container, creates the collections and commands,
        /// subscribes to device changes and opens the first scanner through RefreshIris.
        /// isVisitorRegistration selects the compact layout and the close-after-capture behaviour,
        /// and hint replaces the title only in that mode. Any exception is logged and not rethrown,
        /// so setup stops at the failing step.
        /// </summary>
        public IrisImagesEnrollUserControlViewModel(IRegionManager regionManager, IEventAggregator _eventAggregator, bool isVisitorRegistration = false, string hint = null)
        {
            try
            {
                var container = ContainerLocator.Container;
                _regionManager = regionManager;
                eventAggregator = _eventAggregator;
                _irisService = container.Resolve<IIrisService>();
                _settings = container.Resolve<INCheckSettings>().Settings;
                _clientInfo = container.Resolve<ClientInfo>();

                Title = Resource.ENROLLIRISIMAGES_Str;

                IsVisitorRegistration = isVisitorRegistration;
                if (IsVisitorRegistration)
                {
                    MinHeight = "200";
                    MinWidth = "400";
                    IrisViewHeight = "Auto";
                    Title = hint == null ? Resource.ENROLLIRISIMAGES_Str : hint;
                }

                // A failure to resolve the matching service is logged and does not stop
                // construction.
                try
                {
                    _biometricMatchingService = container.Resolve<IBiometricMatchingService>("BiometricMatchingService");
                }
                catch (Exception e)
                {
                    Log.Error("Biometric matching service not resolved");
                }


                _irisService.CollectionChanged += IrisDeviceCollectionChanged;
                ImageTemaplateData = new Dictionary<Bitmap, byte[]>();
                CapturedImages = new ObservableCollection<Bitmap>();
                IrisList = new ObservableCollection<IIrisScanner>();
                CurrentIris = null;
                _currentIrisIndex = 0;
                ReusableIrisCollection = new ObservableCollection<ReusableIrisUserControlViewModel>();


                DeleteItemCommand = new DelegateCommand<object>(DeleteItem);
                CancelCommand = new DelegateCommand(Cancel);
                RefreshCommand = new DelegateCommand(RefreshIrises);
                // CanSwitchIris is re-evaluated whenever IrisError or IrisCount changes.
                SwitchIrisCommand = new DelegateCommand(SwitchIris, CanSwitchIris)
                    .ObservesProperty(() => IrisError)
                    .ObservesProperty(() => IrisCount);
                // The initial refresh fills IrisList and starts capture on the first scanner, or
                // sets IrisError when none is found.
                RefreshIris();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Refresh command handler. When a capture control exists, it stops capture, empties both
        /// lists and resets the index, so RefreshIris treats every source as newly added and
        /// restarts on the first one.
        /// </summary>
        private void RefreshIrises()
        {
            if (ReusableIrisCollection != null && ReusableIrisCollection.Count > 0)
            {
                StopCapturing();
                ReusableIrisCollection.Clear();
                IrisList.Clear();
                _currentIrisIndex = 0;
            }
            RefreshIris();
        }

        /// <summary>
        /// The finalizer stops capture and unsubscribes from the service's device notifications.
        /// </summary>
        ~IrisImagesEnrollUserControlViewModel()
        {
            StopCapturing();
            _irisService.CollectionChanged -= IrisDeviceCollectionChanged;
        }

        /// <summary>
        /// Stops capture, detaches from device notifications and closes the enclosing
        /// MaterialDesign dialog with a null parameter; failures are logged.
        /// </summary>
        public void Cancel()
        {
            try
            {
                StopCapturing();
                _irisService.CollectionChanged -= IrisDeviceCollectionChanged;
                DialogHost.CloseDialogCommand.Execute(null, null);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Re-runs RefreshIris on the UI thread when scanners are added or removed, because it
        /// updates bound collections; other actions such as Reset or Replace are ignored.
        /// </summary>
        private void IrisDeviceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    Application.Current.Dispatcher.Invoke(() => { return RefreshIris(); });
                    break;

                case NotifyCollectionChangedAction.Remove:
                    Application.Current.Dispatcher.Invoke(() => { return RefreshIris(); });
                    break;
            }
        }

        private bool CanSwitchIris()
        {
            // Switching needs at least two scanners and no current error.
            return !IrisError && (IrisCount > 1);
        }

        /// <summary>
        /// Tears down the running control, then moves the index to the next scanner, wrapping to 0
        /// after the last one. RefreshIris then opens that scanner, because ReusableIrisCollection
        /// is empty. With three scanners the index goes 0, 1, 2, 0.
        /// </summary>
        private void SwitchIris()
        {
            if (ReusableIrisCollection != null && ReusableIrisCollection.Count > 0)
            {
                ReusableIrisCollection[default].OnImageCapturedEvent -= AddCapturedImage;
                ReusableIrisCollection[default].StopCapturing();
                ReusableIrisCollection.Clear();
            }

            if (_currentIrisIndex >= IrisList.Count - 1)
            {
                _currentIrisIndex = 0;
            }
            else
            {
                ++_currentIrisIndex;
            }

            RefreshIris();
        }

        /// <summary>
        /// Removes a displayed image when the command parameter is a Bitmap; other parameter types
        /// are ignored.
        /// </summary>
        private void DeleteItem(object obj)
        {
            try
            {
                if (obj is Bitmap face)
                {
                    CapturedImages.Remove(face);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Unsubscribes and stops every capture control but leaves them in ReusableIrisCollection,
        /// then clears CurrentIris. IsPreviewing is reset in finally, so it is cleared even when
        /// stopping throws.
        /// </summary>
        public void StopCapturing()
        {
            try
            {
                if (ReusableIrisCollection != null)
                {
                    foreach (ReusableIrisUserControlViewModel irisControl in ReusableIrisCollection)
                    {
                        irisControl.OnImageCapturedEvent -= AddCapturedImage;
                        irisControl.StopCapturing();
                    }
                }

                CurrentIris = null;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            finally
            {
                IsPreviewing = false;
            }
        }

        /// <summary>
        /// Mirrors HasImages, which AddCapturedImage sets once an image is accepted.
        /// </summary>
        private bool CanContniueImageEnrollment()
        {
            return HasImages;
        }

        /// <summary>
        /// Matches IrisList to the service's sources and makes sure a capture control runs when any
        /// scanner exists. It returns false if a refresh is already running or an exception occurs,
        /// and true otherwise. Example: IrisList holds A and B and the service reports B and C. C
        /// is added, A's control (if present) is stopped and removed, A is removed, and IrisCount
        /// becomes 2.
        /// </summary>
        private bool RefreshIris()
        {
            if (IsRefreshingIrisList)
            {
                return false;
            }
            IsRefreshingIrisList = true;

            // Errors are cleared on each attempt and set again below only when no scanner remains.
            IrisError = false;
            IrisErrorMessage = string.Empty;
            try
            {
                _irisService.RefreshSources();
                IEnumerable<IIrisScanner> sourceList = _irisService.GetSources();
                // Matching by HardwareId means a source object with an already listed id keeps the
                // existing entry instead of being added again.
                List<IIrisScanner> addedIris = sourceList.Where(x => !IrisList.Any(y => x.HardwareId == y.HardwareId)).ToList();
                List<IIrisScanner> remIris = IrisList.Where(x => !sourceList.Any(y => y.HardwareId == x.HardwareId)).ToList();

                // Configured iris peripherals from settings; the new control gets the one whose
                // PeripheralCode equals the scanner's HardwareId.
                List<Peripheral> irisPeripherals = _settings.RegistrationInfo.DeviceInfo.Peripherals.Where(x => x.PeripheralType == PeripheralType.IRIS).ToList();
                foreach (IIrisScanner iris in addedIris)
                {
                    IrisList.Add(iris);
                }
                foreach (IIrisScanner iris in remIris)
                {

                    // Finds the control bound to the removed scanner; if that was the active one,
                    // the collection becomes empty and a new control is started below.
                    ReusableIrisUserControlViewModel reusableIrisUserControlViewModel = ReusableIrisCollection.Where(x => x.CurrentIris.HardwareId == iris.HardwareId).FirstOrDefault();
                    if (reusableIrisUserControlViewModel != null)
                    {
                        reusableIrisUserControlViewModel.OnImageCapturedEvent -= AddCapturedImage;
                        reusableIrisUserControlViewModel.StopCapturing();
                        ReusableIrisCollection.Remove(reusableIrisUserControlViewModel);
                    }
                    IrisList.Remove(iris);
                }
                if (IrisList.Count > default(int))
                {
                    // A new control is created only when none is running, so a refresh caused by
                    // plugging in another scanner does not interrupt the ongoing capture.
                    if (ReusableIrisCollection.Count < 1)
                    {
                        // An index left past the end after removals falls back to the first
                        // scanner.
                        if (_currentIrisIndex < IrisList.Count)
                        {
                            CurrentIris = IrisList.ElementAt(_currentIrisIndex);
                        }
                        else
                        {
                            _currentIrisIndex = 0;
                            CurrentIris = IrisList.ElementAt(_currentIrisIndex);
                        }
                        // Null when the scanner has no configured peripheral entry.
                        Peripheral irisPeripheral = irisPeripherals.Where(x => x.PeripheralCode == this.CurrentIris.HardwareId).FirstOrDefault();
                        ReusableIrisUserControlViewModel irisViewModel = new ReusableIrisUserControlViewModel(_regionManager, eventAggregator);
                        irisViewModel.OnImageCapturedEvent += AddCapturedImage;
                        irisViewModel.Peripheral = irisPeripheral;
                        irisViewModel.CurrentIris = this.CurrentIris;
                        // The scanner is flagged for enrollment capture before StartCapturing is
                        // called.
                        irisViewModel.CurrentIris.isCaptureForEnroll = true;
                        irisViewModel.StartCapturing();
                        ReusableIrisCollection.Add(irisViewModel);
                    }
                }
                else
                {
                    IrisErrorMessage = Resource.IrisScannerNotDetecting_Str;
                    IrisError = true;
                }

                IrisCount = IrisList.Count;
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return false;
            }
            finally
            {
                IsRefreshingIrisList = false;
            }
        }

        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private string _errorMessage;

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        private bool _hasError;

        public bool HasError
        {
            get => _hasError;
            set => SetProperty(ref _hasError, value);
        }

        /// <summary>
        /// Gets or sets and returns the person ID
        /// </summary>
        public long PersonID { get; set; }

        /// <summary>
        /// Settings resolved in the constructor; RefreshIris reads the device peripheral list from
        /// it.
        /// </summary>
        private Settings _settings;
        public string Title { get => _title; set => SetProperty(ref _title, value); }
        private string _title;

        /// <summary>
        /// Handler for a capture control's OnImageCapturedEvent. For each result entry it builds a
        /// pending-enrollment AuthenticationData and asks the matching service whether it may be
        /// assigned; visitor registration skips this check. An accepted entry is decoded from
        /// RawData into a new Bitmap and added to both CapturedImages and ImageTemaplateData. A
        /// refused entry sets HasError with the duplicate message. HasError is reset at the start,
        /// so it reflects only this call's entries.
        /// </summary>
        private void AddCapturedImage(BiometricResultEventArgs eventArgs, ReusableIrisUserControlViewModel ctrl = null)
        {
            try
            {
                IsProcessing = true;
                HasError = false;
                ErrorMessage = string.Empty;
                System.Drawing.ImageConverter converter = new System.Drawing.ImageConverter();

                foreach (EventIdData eventData in eventArgs.EventIdData)
                {
                    byte[] irisImage = eventData.RawData;
                    byte[] iristemplate = eventData.TemplateData;
                    AuthenticationData authenticationData = new AuthenticationData()
                    {
                        Image = irisImage,
                        Template = iristemplate,
                        Modality = BiometricType.IRIS,
                        Person = null,
                        PersonID = PersonID,
                        Status = AuthenticationDataStatus.PENDING_ENROLLMENT,
                    };
                    bool canAssign = true;
                    if (!IsVisitorRegistration)
                        canAssign = _biometricMatchingService.CanAssignAuthenticationData(authenticationData);

                    if (canAssign)
                    {
                        Bitmap irisBitmap;
                        // The Bitmap is copied from the decoded image so it stays usable after the
                        // stream and the source image are disposed.
                        using (var ms = new System.IO.MemoryStream(irisImage))
                        {
                            using (var streamImage = Drawing.Image.FromStream(ms))
                            {
                                irisBitmap = new Bitmap(streamImage);
                            }
                        }
                        CapturedImages.Add(irisBitmap);
                        // The Bitmap is a fresh instance, so it cannot already be a key here.
                        ImageTemaplateData.Add(irisBitmap, iristemplate);
                        HasImages = true;
                    }
                    else
                    {
                        HasError = true;
                        ErrorMessage = Resource.IrisRejectedDuplicateFound;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                HasError = true;
                ErrorMessage = e.Message;
            }
            finally
            {
                IsProcessing = false;
                // The sending control gets SetResult(true, true) whatever the outcome.
                if (ctrl != null)
                    ctrl.SetResult(true, true);
                // In visitor registration, an error-free capture detaches device notifications and
                // closes the dialog, passing this view model as the close parameter.
                if (IsVisitorRegistration && !HasError)
                {
                    try
                    {
                        _irisService.CollectionChanged -= IrisDeviceCollectionChanged;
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
