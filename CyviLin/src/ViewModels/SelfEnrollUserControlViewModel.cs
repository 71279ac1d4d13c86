/*
 * Drives a self-enrollment screen that pairs a captured photo, passed in through navigation, with
 * a code read from a barcode, RFID or mobile-app peripheral. OnNavigatedTo subscribes to the
 * data-service response event, copies the "capturedImage" bytes into CapturedImage and calls
 * Refresh. Refresh keeps at most one ReusableKeyboardUserControlViewModel tied to the enabled
 * peripherals, and values it submits reach Code through ProcessInputUserId. EnrollCommand checks
 * Code and CapturedImage before navigating to PeripheralUserControl, while CancelCommand goes
 * there with no checks. OnNavigatedFrom tears down the scanners, image, error state and
 * subscription so the same instance can be reused on the next visit.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace CyviLin.ViewModels
{
    public class SelfEnrollUserControlViewModel : BindableBase, INavigationAware
    {
        #region private fields

        private static readonly ILogger _logger;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Resolved once in the constructor; Refresh reads its registered peripherals again on
        /// every navigation to the view.
        /// </summary>
        private readonly Settings _settings;

        /// <summary>
        /// Re-entrancy flag for IsProgressBarRefreshing; a call made while it is true returns false
        /// at once.
        /// </summary>
        private bool _isRefreshing;
        /// <summary>
        /// Holds zero or one scanner: Refresh creates one only when the collection is empty and
        /// otherwise reuses index 0.
        /// </summary>
        private ObservableCollection<ReusableKeyboardUserControlViewModel> _reusableUserIdScannerCollection;
        /// <summary>
        /// Copy of the collection's count, updated in IsProgressBarRefreshing's finally block and
        /// reset to 0 when navigating away.
        /// </summary>
        private int _userIdScannerCount;
        /// <summary>
        /// Owned by this view model: built from the navigation bytes in OnNavigatedTo and disposed
        /// in OnNavigatedFrom.
        /// </summary>
        private Bitmap _capturedImage;
        private string _code;
        private string _errorMessage;
        private bool _hasError;

        private ICommand _enrollCommand;
        private ICommand _cancelCommand;

        #endregion

        #region viewmodel binded properties

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public ObservableCollection<ReusableKeyboardUserControlViewModel> ReusableUserIdScannerCollection
        {
            get => _reusableUserIdScannerCollection;
            set => SetProperty(ref _reusableUserIdScannerCollection, value);
        }

        public int UserIdScannerCount
        {
            get => _userIdScannerCount;
            set => SetProperty(ref _userIdScannerCount, value);
        }

        public Bitmap CapturedImage
        {
            get => _capturedImage;
            set => SetProperty(ref _capturedImage, value);
        }

        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }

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
        /// Setter raises no notification; both commands are assigned in the constructor, before the
        /// view binds to them.
        /// </summary>
        public ICommand EnrollCommand
        {
            get => _enrollCommand;
            set => _enrollCommand = value;
        }

        public ICommand CancelCommand
        {
            get => _cancelCommand;
            set => _cancelCommand = value;
        }

        #endregion

        #region constructor

        static SelfEnrollUserControlViewModel()
        {
            _logger = LoggerManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }

        public SelfEnrollUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            var container = ContainerLocator.Container;

            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _settings = container.Resolve<INCheckSettings>().Settings;

            ReusableUserIdScannerCollection = new ObservableCollection<ReusableKeyboardUserControlViewModel>();

            // Navigates only when ValidateInput passes; on failure ValidateInput has already set
            // ErrorMessage and HasError for the view.
            EnrollCommand = new DelegateCommand(() =>
            {
                if (ValidateInput())
                {
                    // When the command already runs on the UI thread, Dispatcher.Invoke executes
                    // the delegate directly; from another thread it waits until the navigation
                    // request has run on the UI thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _regionManager.RequestNavigate("ContentRegion", "PeripheralUserControl");
                    });
                }
            });
            // Goes to the same PeripheralUserControl target without validation; clean-up then
            // happens in OnNavigatedFrom.
            CancelCommand = new DelegateCommand(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _regionManager.RequestNavigate("ContentRegion", "PeripheralUserControl");
                });
            });
        }
        #endregion
        #region methods

        #region Eventaggregator subscribers


        /// <summary>
        /// Subscribed in OnNavigatedTo with ThreadOption.UIThread and removed in OnNavigatedFrom by
        /// the same method reference; its empty body leaves all state unchanged.
        /// </summary>
        private void OnNCheckDataServicePayloadTransferred(NCheckDataServicePayload obj)
        {
        }

        #endregion

        /// <summary>
        /// Runs on each navigation to the view; the success flag returned by
        /// IsProgressBarRefreshing is discarded.
        /// </summary>
        private void Refresh()
        {
            IsProgressBarRefreshing();
        }


        /// <summary>
        /// Syncs the single scanner with the enabled BARCODE, MobileApp and RFID peripherals and
        /// returns true on success, false when a refresh is already running or an exception was
        /// logged. Example: two enabled barcode devices and an empty collection create one scanner
        /// holding both; if one is later disabled, the next refresh gives that same scanner a list
        /// of one.
        /// </summary>
        private bool IsProgressBarRefreshing()
        {
            // This guard sits before the try, so returning here skips the finally block and leaves
            // IsRefreshing and UserIdScannerCount as they are.
            if (IsRefreshing)
            {
                return false;
            }
            IsRefreshing = true;

            try
            {
                // get all paired devices from device settings
                var peripherals = _settings.RegistrationInfo.DeviceInfo.Peripherals
                    .Where(x => (x.PeripheralType == PeripheralType.BARCODE ||
                                 x.PeripheralType == PeripheralType.MobileApp ||
                                 x.PeripheralType == PeripheralType.RFID) &&
                                x.Status == PeripheralStatus.ENABLED)
                    .ToList();

                // if they are not paired or not found for verify mode
                // clear all reusablekeyboard and collection
                if (peripherals.Count < 1)
                {
                    // Iterates over a ToList copy because removing items from an
                    // ObservableCollection while enumerating it throws InvalidOperationException.
                    var data = this.ReusableUserIdScannerCollection.ToList();
                    foreach (var item in data)
                    {
                        // Detaching the handler before stopping keeps a stopped scanner from
                        // writing into Code and drops its reference back to this view model.
                        item.OnUserIdSubmitEvent -= ProcessInputUserId;
                        item.StopCapturing();
                        this.ReusableUserIdScannerCollection.Remove(item);
                    }

                    this.ReusableUserIdScannerCollection.Clear();
                }

                // if there are valid paired device found
                // make reusable keyboard
                // fill peripheral list with available devices
                // add into reusable collection
                else if (this.ReusableUserIdScannerCollection.Count == 0)
                {
                    // Only this branch subscribes ProcessInputUserId, so each scanner gets the
                    // handler attached exactly once.
                    var reusableScanner = new ReusableKeyboardUserControlViewModel(_regionManager, _eventAggregator);
                    reusableScanner.OnUserIdSubmitEvent += ProcessInputUserId;
                    reusableScanner.EnableEnter = true;

                    reusableScanner.Peripherals = new System.Collections.Generic.List<Peripheral>();

                    foreach (var peripheral in peripherals)
                        reusableScanner.Peripherals.Add(peripheral);

                    // Started once, when the scanner is created; later refreshes take the else
                    // branch and keep this scanner with a refilled peripheral list.
                    reusableScanner.StartWndProcHandler();

                    // add new item into current reusable keyboard list
                    ReusableUserIdScannerCollection.Add(reusableScanner);
                }

                // if there is already previous reusable keyboard
                // just update its associated peripheral with new paired peripherals in current party
                else
                {
                    // get single item of current reusablekeyboard list
                    var reusableScanner = this.ReusableUserIdScannerCollection[0];
                    // Clears and refills the same list instead of creating a new scanner, so the
                    // existing handler and started scanner stay in place.
                    reusableScanner.Peripherals.Clear();


                    foreach (var peripheral in peripherals)
                        reusableScanner.Peripherals.Add(peripheral);
                }
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return false;
            }
            finally
            {
                // Reset in finally so a thrown exception cannot leave the guard set and block
                // every later refresh.
                IsRefreshing = false;
                UserIdScannerCount = this.ReusableUserIdScannerCollection.Count;
            }
        }

        /// <summary>
        /// Checks Code first, then CapturedImage, so only the first failing rule is reported: an
        /// empty Code with no image shows "Please enter valid code".
        /// </summary>
        private bool ValidateInput()
        {
            if (string.IsNullOrEmpty(Code))
            {
                ErrorMessage = "Please enter valid code";
                HasError = true;
                return false;
            }

            if (CapturedImage == null)
            {
                ErrorMessage = "Captured image not found";
                HasError = true;
                return false;
            }

            // Clearing both on success hides any error left from an earlier failed attempt.
            HasError = false;
            ErrorMessage = "";
            return true;
        }
        #region Eventaggregator publishers

        /// <summary>
        /// Same tear-down as the no-peripheral branch of IsProgressBarRefreshing, iterating a
        /// ToList copy for the same reason; used when leaving the view.
        /// </summary>
        private void RemoveReusableKeyboardItems()
        {
            var data = this.ReusableUserIdScannerCollection.ToList();

            foreach (var item in data)
            {
                item.OnUserIdSubmitEvent -= ProcessInputUserId;
                item.StopCapturing();
                this.ReusableUserIdScannerCollection.Remove(item);
            }
        }


        /// <summary>
        /// Input that carries no peripheral is ignored; otherwise the scanned value replaces Code,
        /// overwriting any earlier one.
        /// </summary>
        private void ProcessInputUserId(KeyboardInputWrapper rf, ReusableKeyboardUserControlViewModel rm)
        {
            var peripheral = rf.Peripheral;

            if (peripheral == null)
            {
                return;
            }

            this.Code = rf.Value;
        }

        #endregion

        #region region navigation async methods
        /// <summary>
        /// This method is used to confirm whether this navigation target can handle navigation requests.
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this one instance on every navigation to the view,
            // which is why OnNavigatedFrom resets all state.
            return true;
        }

        /// <summary>
        /// This method is called when the navigation operation is final and this view model is no longer navigated to.
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Scanners are stopped first so no further input changes Code while the rest of the
            // state is cleared.
            RemoveReusableKeyboardItems();

            if (CapturedImage != null)
            {
                try
                {
                    // Disposing frees the GDI+ image; a failure is only logged so the remaining
                    // reset steps still run.
                    CapturedImage.Dispose();
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                }

                CapturedImage = null;
            }
            Code = null;
            ErrorMessage = "";
            HasError = false;
            UserIdScannerCount = 0;
            // Uses the same method reference as Subscribe, which the event needs to find and
            // remove that subscription.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(OnNCheckDataServicePayloadTransferred);
        }

        /// <summary>
        /// This method is called when the navigation operation is called on this view model
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Subscribing on each arrival is paired with the Unsubscribe in OnNavigatedFrom, so
            // visits do not pile up subscriptions.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(OnNCheckDataServicePayloadTransferred, ThreadOption.UIThread);

            if (navigationContext.Parameters != null)
            {
                try
                {
                    // A value that is not a byte[] becomes null through as, and new
                    // MemoryStream(null) throws ArgumentNullException, caught below; CapturedImage
                    // then stays null and Enroll fails validation.
                    var imageByte = navigationContext.Parameters["capturedImage"] as byte[];
                    using (var ms = new MemoryStream(imageByte))
                    using (var streamBitmap = new Bitmap(ms))
                    {
                        // A Bitmap read from a stream depends on that stream for its whole life,
                        // so the image is copied into a new Bitmap before ms and streamBitmap are
                        // disposed.
                        CapturedImage = new Bitmap(streamBitmap);
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                }
            }

            // Runs after the image load, even if it failed, so the scanner is set up on every
            // navigation to the view.
            Refresh();
        }

        #endregion
        #endregion

    }
}
