/*
 * Drives the iris enrolment screen: it keeps a list of detected iris scanners in step with the
 * iris service, runs live capture on one scanner at a time through a
 * ReusableIrisUserControlViewModel, and collects each captured frame as a Bitmap that the operator
 * can review or delete. RefreshIris is the central step, and navigation in, scanner add and remove
 * events, the refresh command and switching all pass through it. Frames arrive through the capture
 * view model's OnImageCapturedEvent into CapturedImages, which sets HasImages and so enables
 * Continue. Continue and Cancel both stop capture and detach the image handler before navigating
 * back to ControlPanelUserControl, and only Continue passes the images along.
 */
using Common.UI.ViewModels;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Service.Iris;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace ControPanelLiteUI.ViewModels
{
    public class IrisEnrollUserControlViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Resolved only when the licence is not free and stays null otherwise, in which case
        /// RefreshIris returns at once and no scanners are ever listed.
        /// </summary>
        private readonly IIrisService _irisService;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator eventAggregator;
        private readonly Settings _settings;
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Position in IrisList of the scanner to preview. SwitchIris advances it with wrap-around,
        /// and RefreshIris resets it to 0 when it points past the end of the list.
        /// </summary>
        private int _currentIrisIndex;
        /// <summary>
        /// Holds at most one capture view model in the shown flow, because RefreshIris adds one
        /// only when the collection is empty.
        /// </summary>
        private ObservableCollection<ReusableIrisUserControlViewModel> reusableIrisCollection;

        public ObservableCollection<ReusableIrisUserControlViewModel> ReusableIrisCollection
        {
            get { return reusableIrisCollection; }
            set { SetProperty(ref reusableIrisCollection, value); }
        }


        private IIrisScanner currentIris;

        /// <summary>
        /// The scanner being previewed. RefreshIris sets it, and StopCapturing and OnNavigatedFrom
        /// clear it to null.
        /// </summary>
        public IIrisScanner CurrentIris
        {
            get { return currentIris; }
            set { SetProperty(ref currentIris, value); }
        }

        private ObservableCollection<Bitmap> _capturedImages;

        /// <summary>
        /// Frames decoded from capture events. OnNavigatedTo clears it on every visit, and Continue
        /// passes a list copy of it.
        /// </summary>
        public ObservableCollection<Bitmap> CapturedImages
        {
            get { return _capturedImages; }
            set { SetProperty(ref _capturedImages, value); }
        }

        private List<IIrisScanner> _availableIrisSources;

        public List<IIrisScanner> AvailableIrisSources
        {
            get { return _availableIrisSources; }
            set { SetProperty(ref _availableIrisSources, value); }
        }

        /// <summary>
        /// Mirror of the service's sources, keyed by HardwareId. RefreshIris adds and removes
        /// entries in place, so scanners that are still present keep their relative order and
        /// _currentIrisIndex stays meaningful.
        /// </summary>
        public ObservableCollection<IIrisScanner> IrisList { get; set; }

        private bool _irisError;

        /// <summary>
        /// Set when a refresh finds no scanners. Together with IrisCount it decides whether
        /// SwitchIrisCommand can run.
        /// </summary>
        public bool IrisError
        {
            get { return _irisError; }
            set { SetProperty(ref _irisError, value); }
        }

        private string _irisErrorMessage;

        public string IrisErrorMessage
        {
            get { return _irisErrorMessage; }
            set { SetProperty(ref _irisErrorMessage, value); }
        }

        private int _irisCount;

        /// <summary>
        /// Copy of IrisList.Count taken after each successful refresh. A value above 1 is needed to
        /// switch scanners.
        /// </summary>
        public int IrisCount
        {
            get { return _irisCount; }
            set { SetProperty(ref _irisCount, value); }
        }

        private bool _isPreviewing;

        public bool IsPreviewing
        {
            get { return _isPreviewing; }
            set { SetProperty(ref _isPreviewing, value); }
        }

        private bool _hasImages;
        /// <summary>
        /// AddCapturedImage, DeleteItem and OnNavigatedTo set this, and ContinueCommand observes it to re-run
        /// CanContniueImageEnrollment.
        /// </summary>
        public bool HasImages
        {
            get { return _hasImages; }
            set { SetProperty(ref _hasImages, value); }
        }

        public ICommand ContinueCommand { get; set; }
        public ICommand DeleteItemCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand SwitchIrisCommand { get; set; }

        private bool _isRefreshingIrisList;

        /// <summary>
        /// True only while RefreshIris runs. The finally block resets it even when the service
        /// throws.
        /// </summary>
        public bool IsRefreshingIrisList
        {
            get { return _isRefreshingIrisList; }
            set { SetProperty(ref _isRefreshingIrisList, value); }
        }

        private NCheck.Core.Model.ILicensingService _licensingService;

        /// <summary>
        /// True while AddCapturedImage decodes a batch. It is a plain auto-property, so it raises
        /// no change notification.
        /// </summary>
        public bool IsProcessing { get; private set; }

        /// <summary>
        /// Resolves settings and licensing from the container, creates the empty collections and
        /// wires the commands. Any exception is logged and not rethrown.
        /// </summary>
        public IrisEnrollUserControlViewModel(IRegionManager regionManager, IEventAggregator _eventAggregator)
        {
            try
            {
                var containerProvider = ContainerLocator.Container;
                this._regionManager = regionManager;
                this.eventAggregator = _eventAggregator;
                this._settings = containerProvider.Resolve<INCheckSettings>().Settings;

                this._licensingService = containerProvider.Resolve<ILicensingService>();
                // With a free licence no iris service is resolved or subscribed, so the
                // device-change handler is never attached.
                if (!this._licensingService.IsFree())
                {
                    _irisService = containerProvider.Resolve<IIrisService>();
                    _irisService.CollectionChanged += IrisDeviceCollectionChanged;
                }
                CapturedImages = new ObservableCollection<Bitmap>();
                IrisList = new ObservableCollection<IIrisScanner>();
                CurrentIris = null;
                _currentIrisIndex = 0;
                ReusableIrisCollection = new ObservableCollection<ReusableIrisUserControlViewModel>();

                // Continue is enabled only once HasImages is true. ObservesProperty re-queries the
                // can-execute method whenever HasImages raises a change.
                ContinueCommand = new DelegateCommand(ContniueImageEnrollment, CanContniueImageEnrollment)
                    .ObservesProperty(() => HasImages);

                DeleteItemCommand = new DelegateCommand<object>(DeleteItem);
                CancelCommand = new DelegateCommand<object>(ReturnBack);
                RefreshCommand = new DelegateCommand(RefreshIrises);
                // Switching requires no error and at least two scanners. Both properties are
                // observed so the button's state updates after every refresh.
                SwitchIrisCommand = new DelegateCommand(SwitchIris, CanSwitchIris)
                    .ObservesProperty(() => IrisError)
                    .ObservesProperty(() => IrisCount);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Rebuilds the scanner list. Clearing IrisList makes every service source count as new, so
        /// RefreshIris re-adds them all in service order and starts capture at index 0. Any
        /// running capture is stopped and dropped first.
        /// </summary>
        private void RefreshIrises()
        {
            if (ReusableIrisCollection != null)
            {
                StopCapturing();
                ReusableIrisCollection.Clear();
                IrisList.Clear();
                _currentIrisIndex = 0;
                RefreshIris();
            }
        }

        /// <summary>
        /// Finalizer that stops any capture still held and detaches from the service event. It runs
        /// on the finalizer thread at a time the garbage collector chooses.
        /// </summary>
        ~IrisEnrollUserControlViewModel()
        {
            StopCapturing();
            if (_irisService != null)
                _irisService.CollectionChanged -= IrisDeviceCollectionChanged;
        }

        /// <summary>
        /// RefreshIris changes bound collections, so Add and Remove are marshalled to the UI thread
        /// with Dispatcher.Invoke, which blocks the caller until the refresh finishes. Other
        /// actions, such as Reset, are ignored.
        /// </summary>
        private void IrisDeviceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        RefreshIris();
                    }));
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        RefreshIris();
                    }));
                    break;
                default:
                    break;
            }
        }

        private bool CanSwitchIris()
        {
            return !IrisError && IrisCount > 1;
        }

        /// <summary>
        /// Stops and drops the current capture, then moves to the next scanner with wrap-around:
        /// with three scanners the index goes 0, 1, 2, 0. Emptying ReusableIrisCollection first is
        /// what makes RefreshIris create a new capture view model for the new index.
        /// </summary>
        private void SwitchIris()
        {
            if (ReusableIrisCollection != null && ReusableIrisCollection.Count > 0)
            {
                // The handler is detached before stopping, so frames raised by the old scanner
                // from this point on are not added to CapturedImages.
                ReusableIrisCollection[0].OnImageCapturedEvent -= AddCapturedImage;
                ReusableIrisCollection[0].StopCapturing();
                ReusableIrisCollection.Clear();
            }
            if (_currentIrisIndex >= IrisList.Count - 1)
            {
                _currentIrisIndex = 0;
            }
            else
            {
                _currentIrisIndex++;
            }
            RefreshIris();
        }

        /// <summary>
        /// Cancel path: stops capture and navigates back without parameters, so the captured images
        /// are not passed on.
        /// </summary>
        private void ReturnBack(object obj)
        {
            try
            {
                StopCapturing();
                _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl");
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// The command parameter is expected to be the Bitmap itself. Remove matches by reference,
        /// and any other argument is ignored.
        /// </summary>
        private void DeleteItem(object obj)
        {
            try
            {
                var x = obj as Bitmap;

                if (x is not null && CapturedImages.Remove(x))
                    x.Dispose();
                HasImages = CapturedImages.Count > 0;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Stops capture first so no further frames are added. ToList hands the target a snapshot
        /// under the key irisImages, which later changes to CapturedImages do not affect.
        /// </summary>
        private void ContniueImageEnrollment()
        {
            try
            {
                StopCapturing();
                NavigationParameters navigationParameters = new NavigationParameters();
                navigationParameters.Add("irisImages", CapturedImages.ToList());
                this._regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl", navigationParameters);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Detaches and stops every capture view model but leaves them in the collection.
        /// IsPreviewing is reset in finally even if a stop throws.
        /// </summary>
        private void StopCapturing()
        {
            try
            {
                if (ReusableIrisCollection is not null)
                {
                    foreach (var item in ReusableIrisCollection)
                    {
                        item.OnImageCapturedEvent -= AddCapturedImage;
                        item.StopCapturing();
                    }
                }
                this.CurrentIris = null;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                IsPreviewing = false;
            }
        }

        private bool CanContniueImageEnrollment()
        {
            return this.HasImages;
        }

        /// <summary>
        /// Always returns true, so Prism reuses this instance on every navigation here, which is
        /// why OnNavigatedTo clears CapturedImages.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Stops and clears all capture view models, then unsubscribes from device changes. The
        /// subscription is made in the constructor and renewed in OnNavigatedTo.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            try
            {
                if (ReusableIrisCollection is not null && ReusableIrisCollection.Count > 0)
                {
                    foreach (var item in ReusableIrisCollection)
                    {
                        item.OnImageCapturedEvent -= AddCapturedImage;
                        item.StopCapturing();
                    }
                }

                this.CurrentIris = null;
                ReusableIrisCollection.Clear();

                _irisService.CollectionChanged -= IrisDeviceCollectionChanged;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Each visit starts with an empty image list, then detects scanners and starts capture on
        /// the scanner at the current index.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.CapturedImages.Clear();
            this.HasImages = false;
            if (_irisService != null)
            {
                _irisService.CollectionChanged -= IrisDeviceCollectionChanged;
                _irisService.CollectionChanged += IrisDeviceCollectionChanged;
            }
            this.RefreshIris();
        }



        /// <summary>
        /// Diffs the service's current sources against IrisList by HardwareId. New sources are
        /// appended; sources that have vanished are removed, and if one was being captured, its
        /// capture view model is stopped and dropped. If scanners remain and none is capturing, a
        /// capture view model is started on the scanner at _currentIrisIndex. With no scanners it
        /// sets the not-detecting message and IrisError.
        /// </summary>
        private void RefreshIris()
        {
            if (_irisService is null) return;
            this.IsRefreshingIrisList = true;
            // The error state is cleared up front so that a scanner that reappears hides the
            // earlier message.
            IrisError = false;
            IrisErrorMessage = string.Empty;
            try
            {
                _irisService.RefreshSources();
                var sourceList = _irisService.GetSources();
                // Example: if IrisList holds A and B and the service now reports B and C,
                // addIrises is [C] and remIrises is [A]. Both lists are built with ToList before
                // IrisList is changed.
                var addIrises = sourceList.Where(x => !IrisList.Any(y => x.HardwareId == y.HardwareId)).ToList();
                var remIrises = IrisList.Where(x => !sourceList.Any(y => y.HardwareId == x.HardwareId)).ToList();
                foreach (var item in addIrises)
                {
                    IrisList.Add(item);
                }

                foreach (var remIris in remIrises)
                {
                    // Removing the scanner being captured empties ReusableIrisCollection, so the
                    // block below starts capture on another scanner.
                    var ctrl = ReusableIrisCollection.Where(x => x.CurrentIris.HardwareId == remIris.HardwareId).FirstOrDefault();
                    if(ctrl != null)
                    {
                        ctrl.OnImageCapturedEvent -= AddCapturedImage;
                        ctrl.StopCapturing();
                        ReusableIrisCollection.Remove(ctrl);
                    }
                    IrisList.Remove(remIris);
                }

                if (IrisList.Count > 0)
                {
                    if (ReusableIrisCollection.Count < 1)
                    {
                        // Example: with the index at 2 and only one scanner left after removals,
                        // the index falls back to 0.
                        if(_currentIrisIndex < IrisList.Count)
                        {
                            CurrentIris = IrisList.ElementAt(_currentIrisIndex);
                        }
                        else
                        {
                            _currentIrisIndex = 0;
                            CurrentIris = IrisList.ElementAt(_currentIrisIndex);
                        }

                        var ctrl = new ReusableIrisUserControlViewModel(_regionManager, eventAggregator);
                        // The handler is subscribed and the scanner is marked for enrolment before
                        // StartCapturing, so the capture runs fully configured from its first
                        // frame.
                        ctrl.OnImageCapturedEvent += AddCapturedImage;
                        ctrl.CurrentIris = CurrentIris;
                        ctrl.CurrentIris.isCaptureForEnroll = true;
                        ctrl.StartCapturing();
                        ReusableIrisCollection.Add(ctrl);
                    }
                }
                else
                {
                    IrisErrorMessage = Resource.IrisScannerNotDetecting_Str;
                    IrisError = true;
                }
                // Updated on every pass, including when the count is zero, so CanSwitchIris sees
                // the new count.
                IrisCount = IrisList.Count;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                this.IsRefreshingIrisList = false;
            }
        }

        /// <summary>
        /// Handler for the capture view model's event. It decodes every RawData buffer into a
        /// Bitmap, appends each one, then sets HasImages. SetResult(true) is called on the sender
        /// in finally, so the sender receives it whether or not decoding succeeded.
        /// </summary>
        private void AddCapturedImage(BiometricResultEventArgs eventArgs, ReusableIrisUserControlViewModel ctrl)
        {
            IsProcessing = true;
            try
            {
                foreach (var item in eventArgs.EventIdData)
                {
                    Bitmap image;
                    // new Bitmap(Image) copies the pixels into a bitmap that does not depend on
                    // the stream, so the stream can be disposed at the end of each iteration. A
                    // buffer that fails to decode ends the loop: images already added stay, and
                    // HasImages is not set by this call.
                    using var ms = new MemoryStream(item.RawData);
                    using var decoded = System.Drawing.Image.FromStream(ms);
                    image = new Bitmap(decoded);
                    this.CapturedImages.Add(image);
                }
                this.HasImages = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                IsProcessing = false;
                ctrl?.SetResult(value: true); ;
            }
        }


        /// <summary>
        /// Maps Environment.OSVersion to a short Windows name and returns an empty string for any
        /// version it does not list.
        /// </summary>
        public string GetOSInfo()
        {
            //Get Operating system information.
            System.OperatingSystem os = System.Environment.OSVersion;
            //Get version information about the os.
            Version vs = os.Version;

            //Variable to hold our return value
            string operatingSystem = "";

            // Win32Windows platforms are told apart by minor version: 0, 10 and 90.
            if (os.Platform == PlatformID.Win32Windows)
            {
                //This is a pre-NT version of Windows
                switch (vs.Minor)
                {
                    case 0:
                        operatingSystem = "95";
                        break;
                    case 10:
                        if (vs.Revision.ToString() == "2222A")
                        {
                            operatingSystem = "98SE";
                        }
                        else
                        {
                            operatingSystem = "98";
                        }
                        break;
                    case 90:
                        operatingSystem = "Me";
                        break;
                    default:
                        break;
                }
            }
            else if (os.Platform == PlatformID.Win32NT)
            {
                // NT platforms are told apart by major version, then by minor version. For
                // example, 6.1 gives 7 and 5.1 gives XP.
                switch (vs.Major)
                {
                    case 3:
                        operatingSystem = "NT 3.51";
                        break;
                    case 4:
                        operatingSystem = "NT 4.0";
                        break;
                    case 5:
                        if (vs.Minor == 0)
                        {
                            operatingSystem = "2000";
                        }
                        else
                        {
                            operatingSystem = "XP";
                        }
                        break;
                    // Any 6.x with a minor version above 2, such as 6.3, is reported as 8.1.
                    case 6:
                        if (vs.Minor == 0)
                        {
                            operatingSystem = " Vista";
                        }
                        else if (vs.Minor == 1)
                        {
                            operatingSystem = "7";
                        }
                        else if (vs.Minor == 2)
                        {
                            operatingSystem = "8";
                        }
                        else
                        {
                            operatingSystem = "8.1";
                        }
                        break;
                    // Any 10.x maps to 10, whatever its minor version.
                    case 10:
                        operatingSystem = "10";
                        break;
                    default:
                        break;
                }
            }

            return operatingSystem;
        }
    }
}
