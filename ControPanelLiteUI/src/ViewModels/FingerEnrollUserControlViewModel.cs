/*
 * Runs a fingerprint enrollment screen. On navigation it asks the scanner service for the attached
 * devices, creates one reusable finger view model per device and starts each one capturing. Every
 * captured image is collected as a Bitmap. Device add and remove notifications rerun the same
 * refresh, which compares old and new devices by HardwareId. Continue stops all capture, sets each
 * image to 508 resolution and navigates to the control panel with the list; cancel stops capture
 * and navigates there with no images.
 */
using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Service.Fp;
using NCheck.Core.Service.FP;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace ControPanelLiteUI.ViewModels
{
    public class FingerEnrollUserControlViewModel : BindableBase, INavigationAware
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private readonly IFpScannerService _fpService;
        private readonly IRegionManager _regionManager;
        private IEventAggregator eventAggregator;
        private readonly INCheckSettings _settings;
        /// <summary>
        /// Holds one child view model per scanner in FpList, matched through
        /// CurrentFinger.HardwareId, each with AddCapturedImage attached while it is capturing.
        /// </summary>
        private ObservableCollection<ReusableFingerUserControlViewModel> reusableFingerCollection;
        private ILicensingService _licensingService;
        private ObservableCollection<System.Drawing.Bitmap> _capturedImages;
        private List<IFpScanner> _availableFingerSources;
        private bool _fingerError;
        private string _fpErrorMessage;
        private int _fpCount;
        private bool _isPreviewing;
        private bool _hasImages;
        private string tooltip;
        /// <summary>
        /// Guards RefreshFp against running again while a refresh is already in progress.
        /// </summary>
        private bool _isRefreshingFpList;

        public ObservableCollection<ReusableFingerUserControlViewModel> ReusableFingerCollection
        {
            get { return reusableFingerCollection; }
            set { SetProperty(ref reusableFingerCollection, value); }
        }
        
        public ObservableCollection<System.Drawing.Bitmap> CapturedImages
        {
            get { return _capturedImages; }
            set { SetProperty(ref _capturedImages, value); }
        }

        public List<IFpScanner> AvailableFingerSources
        {
            get { return _availableFingerSources; }
            set { SetProperty(ref _availableFingerSources, value); }
        }

        /// <summary>
        /// Scanners from the last refresh; RefreshFp compares it with the service's current list to
        /// find devices that were added or removed.
        /// </summary>
        public ObservableCollection<IFpScanner> FpList { get; set; }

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
            get => _hasImages;
            set { SetProperty(ref _hasImages, value); }
        }

        public string Tooltip
        {
            get { return tooltip; }
            set { SetProperty(ref tooltip, value); }
        }

        public ICommand ContinueCommand { get; set; }
        
        public ICommand DeleteItemCommand { get; set; }

        public ICommand CancelCommand { get; set; }
        
        public ICommand RefreshCommand { get; set; }

        public bool IsRefreshingFpList
        {
            get => _isRefreshingFpList;
            set { SetProperty(ref _isRefreshingFpList, value); }
        }
        /// <summary>
        /// Set to true only while AddCapturedImage is decoding an image.
        /// </summary>
        public bool IsProcessing { get; private set; }

        /// <summary>
        /// Services come from the Prism container; any exception is logged, and the setup steps
        /// after the throwing line are skipped.
        /// </summary>
        public FingerEnrollUserControlViewModel(IRegionManager regionManager, IEventAggregator _eventAggregator)
        {
            try
            {
                var container = ContainerLocator.Container;

                _regionManager = regionManager;
                
                eventAggregator = _eventAggregator;
                
                _settings = container.Resolve<INCheckSettings>();
                
                _licensingService = container.Resolve<ILicensingService>();
                
                // The scanner service is only resolved when the license is not free; otherwise
                // _fpService stays null and RefreshFp does nothing.
                if (!_licensingService.IsFree())
                {
                    _fpService = container.Resolve<IFpScannerService>();
                    _fpService.CollectionChanged += FpDeviceCollectionChanged;
                }
                    
                CapturedImages = new ObservableCollection<System.Drawing.Bitmap>();
                FpList = new ObservableCollection<IFpScanner>();
                ReusableFingerCollection = new ObservableCollection<ReusableFingerUserControlViewModel>();

                // ObservesProperty re-queries CanExecute whenever HasImages changes, so Continue
                // becomes enabled after the first capture and disabled after the last image is
                // deleted.
                ContinueCommand = new DelegateCommand(ContniueImageEnrollment, CanContniueImageEnrollment)
                    .ObservesProperty(() => HasImages);
                DeleteItemCommand = new DelegateCommand<object>(DeleteItem);
                CancelCommand = new DelegateCommand<object>(ReturnBack);
                RefreshCommand = new DelegateCommand(RefreshFp);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Stops any running capture and detaches from device notifications when the instance is
        /// finalized.
        /// </summary>
        ~FingerEnrollUserControlViewModel()
        {
            StopCapturing();
            if (_fpService != null)
            {
                _fpService.CollectionChanged -= FpDeviceCollectionChanged;
            }
        }

        private void FpDeviceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add and Remove both trigger a full diffing refresh; other actions such as Reset or
            // Replace are ignored.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Invoke runs the refresh synchronously on the UI dispatcher, which is where
                    // the bound collections are changed.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        RefreshFp();
                    });
                    break;
                case NotifyCollectionChangedAction.Remove:
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        RefreshFp();
                    });
                    break;
            }
        }

        private void ReturnBack(object obj)
        {
            try
            {
                StopCapturing();
                // No parameters are passed here, so the control panel receives no fingerImages.
                _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl");
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void DeleteItem(object obj)
        {
            try
            {
                // Only Bitmap arguments are removed; anything else is ignored. HasImages is
                // recomputed afterwards so Continue disables when the list becomes empty.
                if (obj is System.Drawing.Bitmap image)
                {
                    CapturedImages.Remove(image);
                    HasImages = CapturedImages.Count > 0;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void ContniueImageEnrollment()
        {
            try
            {
                // Capture is stopped first so no handler can add an image while the collection is
                // being enumerated and copied.
                StopCapturing();
                foreach (var item in CapturedImages)
                {
                    // SetResolution changes only the stored DPI metadata, to 508 horizontally and
                    // vertically, not the pixel dimensions.
                    item.SetResolution(508, 508);
                }

                NavigationParameters navigationParameters = new NavigationParameters();
                // ToList passes a separate list holding the same Bitmap references, so the later
                // CapturedImages.Clear in OnNavigatedTo leaves the passed list intact.
                navigationParameters.Add("fingerImages", CapturedImages.ToList());
                _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl", navigationParameters);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Each child is detached before it is stopped so a late capture is not added. IsPreviewing
        /// is reset in finally even if a child throws.
        /// </summary>
        private void StopCapturing()
        {
            try
            {
                if (ReusableFingerCollection != null)
                {
                    foreach (var item in ReusableFingerCollection)
                    {
                        item.OnImageCapturedEvent -= AddCapturedImage;
                        item.StopCapturing();
                    }
                }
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
            return HasImages;
        }

        /// <summary>
        /// Returning true lets the region reuse this instance, so OnNavigatedTo must reset its
        /// state.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Stops and clears all children and detaches device notifications. FpList is left as it
        /// is; OnNavigatedTo clears it, so the next refresh treats every scanner as new and
        /// recreates its child.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            try
            {
                if (ReusableFingerCollection != null && ReusableFingerCollection.Count > 0)
                {
                    foreach (var item in ReusableFingerCollection)
                    {
                        item.OnImageCapturedEvent -= AddCapturedImage;
                        item.StopCapturing();
                    }
                }

                ReusableFingerCollection.Clear();
                _fpService.CollectionChanged -= FpDeviceCollectionChanged;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Resets images and the device list so the refresh below rebuilds everything from the
            // current devices.
            CapturedImages.Clear();
            HasImages = false;
            FpList.Clear();
            if (_fpService != null)
            {
                // Removing the handler before adding it keeps exactly one subscription, even
                // though the constructor has already subscribed.
                _fpService.CollectionChanged -= FpDeviceCollectionChanged;
                _fpService.CollectionChanged += FpDeviceCollectionChanged;
            }

            RefreshFp();
        }

        private void RefreshFp()
        {
            if (_fpService != null)
            {
                // A device event that arrives during a refresh is dropped, not queued.
                if (IsRefreshingFpList)
                {
                    return;
                }

                IsRefreshingFpList = true;
                FpError = false;
                FpErrorMessage = string.Empty;
                try
                {
                    // The service rescans its devices before GetSources returns the current list.
                    _fpService.RefreshSources();
                    var sourceList = _fpService.GetSources();

                    // Example: FpList holds A and B and the service reports B and C. newFpSources
                    // is {C} and oldRemFpSources is {A}. C gets a started child, A's child is
                    // stopped and removed, and B is left untouched.
                    var newFpSources = sourceList.Where(x => !FpList.Any(y => x.HardwareId == y.HardwareId))
                        .ToList();
                    var oldRemFpSources = FpList
                        .Where(x => !sourceList.Any(y => y.HardwareId == x.HardwareId)).ToList();

                    foreach (var item in newFpSources)
                    {
                        FpList.Add(item);
                        ReusableFingerUserControlViewModel ctrl = new ReusableFingerUserControlViewModel(_regionManager, eventAggregator);
                        ctrl.OnImageCapturedEvent += AddCapturedImage;
                        ctrl.CurrentFinger = item;
                        // Marks the scanner for enrollment capture before StartCapturing is
                        // called.
                        ctrl.CurrentFinger.isCaptureForEnroll = true;
                        ctrl.StartCapturing();
                        ReusableFingerCollection.Add(ctrl);
                    }

                    foreach (var remFp in oldRemFpSources)
                    {
                        // Only the first child with the matching HardwareId is stopped and
                        // removed.
                        var ctrl = ReusableFingerCollection
                            .Where(x => x.CurrentFinger.HardwareId == remFp.HardwareId).FirstOrDefault();
                        if (ctrl != null)
                        {
                            ctrl.OnImageCapturedEvent -= AddCapturedImage;
                            ctrl.StopCapturing();
                            ReusableFingerCollection.Remove(ctrl);
                        }
                        FpList.Remove(remFp);
                    }

                    // When no scanners remain, the not-detecting message is shown; FpCount is
                    // still updated, to 0.
                    if (FpList.Count < 1)
                    {
                        FpErrorMessage = Resource.FingerScannerNotDetecting_Str;
                        FpError = true;
                    }
                    FpCount = FpList.Count;
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
                finally
                {
                    // Clearing the guard in finally lets later refreshes run even after an
                    // exception.
                    IsRefreshingFpList = false;
                }
            }
        }

        /// <summary>
        /// Decodes the raw bytes of the first biometric entry into an image and appends a Bitmap
        /// copy. Image.FromStream needs its stream kept open for the image's lifetime, so copying
        /// into a new Bitmap allows both the stream and the source image to be disposed.
        /// </summary>
        private void AddCapturedImage(BiometricResultEventArgs eventArgs, ReusableFingerUserControlViewModel ctrl)
        {
            try
            {
                IsProcessing = true;
                // Only the first entry of EventIdData is used; an empty array throws, and the
                // exception is logged.
                using (var ms = new System.IO.MemoryStream(eventArgs.EventIdData[0].RawData))
                {
                    using (var src = System.Drawing.Image.FromStream(ms))
                    {
                        var img = new System.Drawing.Bitmap(src);
                        CapturedImages.Add(img);
                        HasImages = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                IsProcessing = false;
                // The child's SetResult(true, false) is called even when decoding failed, after
                // IsProcessing has been cleared.
                ctrl?.SetResult(true, false);
            }
        }
    }
}
