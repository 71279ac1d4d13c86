/*
 * Drives the multi-face attendance screen: each time the view is shown it merges the group
 * captured by MultifaceCaptureHelper into GroupPersonList and pairs every detected face with an
 * unrecorded group member of the same PersonID. It crops each face and draws green or red boxes on
 * the shared capture image. The record command sends each identified, unrecorded member to the
 * remote service one by one on a worker thread. On a location-restricted response it asks once for
 * a bypass comment and retries with it. Capture-more and cancel publish a state change that
 * restarts capture, and cancel also clears the group and the helper's face list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using MaterialDesignThemes.Wpf;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util;
using CyviLin.Domain;
using CyviLin.Events;
using CyviLin.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace CyviLin.ViewModels
{
   public class MultifaceManupilationUserControlViewModel : BindableBase, INavigationAware
    {
        #region Utils
        private static readonly ILogger logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Used to publish the capture-restart state and each successfully recorded event report.
        /// </summary>
        private IEventAggregator _eventAggregator;
        private Settings settings;
        /// <summary>
        /// Database ID that GroupPersonList was built for; OnNavigatedTo compares it with the
        /// current settings to drop a group from another database.
        /// </summary>
        private string DBid;
        #endregion

        #region Properties 
        private ObservableCollection<GroupPerson> _groupPersonList;

        public ObservableCollection<GroupPerson> GroupPersonList
        {
            get { return _groupPersonList; }
            set { SetProperty(ref _groupPersonList, value); }
        }

        private List<IdentifiedPersonView> _identifiedPersonList;
        public List<IdentifiedPersonView> IdentifiedPersonList
        {
            get { return _identifiedPersonList; }
            set { SetProperty(ref _identifiedPersonList, value); }
        }

        /// <summary>
        /// Cleared when navigating away.
        /// </summary>
        private Dictionary<Rectangle, bool> _identifiedImagesRectangles;
        public Dictionary<Rectangle, bool> IdentifiedImagesRectangles
        {
            get { return _identifiedImagesRectangles; }
            set { SetProperty(ref _identifiedImagesRectangles, value); }
        }

        private ObservableCollection<GroupPerson.MultifaceMatchingPair> _matchingPairList;
        public ObservableCollection<GroupPerson.MultifaceMatchingPair> MatchingPairList
        {
            get { return _matchingPairList; }
            set { SetProperty(ref _matchingPairList, value); }
        }

        /// <summary>
        /// Holds the capture from MultifaceCaptureHelper, then an annotated copy once
        /// CreateIdentifiedRectangles has drawn the face boxes.
        /// </summary>
        private Bitmap _multifaceImage;
        public Bitmap MultifaceImage
        {
            get { return _multifaceImage; }
            set { SetProperty(ref _multifaceImage, value); }
        }

        private bool _manualFaceSelection;

        public bool ManualFaceSelection
        {
            get { return _manualFaceSelection; }
            set { SetProperty(ref _manualFaceSelection, value); }
        }

        /// <summary>
        /// Set while a record run is in progress; OnRecord returns at once while it is true, so
        /// repeated clicks cannot start a second run.
        /// </summary>
        private bool _isAwaitingResult;
        public bool IsAwaitingResult
        {
            get { return _isAwaitingResult; }
            set { SetProperty(ref _isAwaitingResult, value); }
        }
        #endregion

        #region Commands
        public ICommand CaptureMoreCommand { get; set; }
        public ICommand RecordCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Builds a new DelegateCommand on every read, bound to RemoveAssignedPerson with the
        /// GroupPerson passed as parameter.
        /// </summary>
        public ICommand RemoveAssignedPersonCommand
        {
            get { return new DelegateCommand<GroupPerson>(RemoveAssignedPerson); }
        }
        #endregion

        #region Constructor

        public MultifaceManupilationUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            var container = ContainerLocator.Container;
            _eventAggregator = eventAggregator;
            // Settings are read here and again in OnNavigatedTo, so a changed registration can be
            // detected later.
            settings = container.Resolve<INCheckSettings>().Settings;
            GroupPersonList = new ObservableCollection<GroupPerson>();
            IdentifiedPersonList = new List<IdentifiedPersonView>();
            IdentifiedImagesRectangles = new Dictionary<Rectangle, bool>();
            MatchingPairList = new ObservableCollection<GroupPerson.MultifaceMatchingPair>();
            CaptureMoreCommand = new DelegateCommand(OnCaptureMore);
            RecordCommand = new DelegateCommand(async () => await OnRecord());
            CancelCommand = new DelegateCommand(OnCancel);
            // May be null when there is no registration info; the first OnNavigatedTo then
            // compares against null.
            DBid = settings.RegistrationInfo?.ServiceInfo.DatabaseID;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Clears both the local group and the helper's detected faces, so the next InitializeList
        /// starts without old pairings.
        /// </summary>
        void ResetWorkflow()
        {
            GroupPersonList.Clear();
            MultifaceCaptureHelper.IdentifiedPersonList.Clear();
        }

        private void OnCancel()
        {
            ResetWorkflow();
            OnCaptureMore();
        }
        /// <summary>
        /// Returns silently if a run is already active, which makes the command re-entrancy-safe
        /// without disabling it.
        /// </summary>
        private async Task OnRecord()
        {
            if (IsAwaitingResult) return;

            await OnRecordInternal();
        }

        private async Task<bool> OnRecordInternal()
        {
            string bypassComment = null;
            var ret = true;
            IsAwaitingResult = true;
            var bypassMsgRequested = false;
           // Snapshots the eligible members with ToList, because ProceedRecord flips IsRecorded
           // during the loop.
           var list = GroupPersonList.Where(x => x.IdentifiedImage != null && !x.IsRecorded).ToList();
            foreach (var item in list)
            {
                try
                {
                    // The service call runs on the thread pool to keep the UI responsive;
                    // bypassComment is null until the user enters one.
                    var result = await Task.Run(() => ProceedRecord(bypassComment, item));
                    // The dialog is shown at most once per run: after it closes,
                    // bypassMsgRequested stays true and later restricted members reuse whatever
                    // comment was entered, without another prompt.
                    if(result.StatusCode == NCheckResponseStatus.LOCATION_RESTRICTED && String.IsNullOrWhiteSpace(bypassComment) &&!bypassMsgRequested)
                    {
                        LocationRestrictionByPassMessageUserControl view = new LocationRestrictionByPassMessageUserControl { DataContext = new LocationRestrictionByPassMessageUserControlViewModel() };
                            // The closing handler retries the same member with the comment. It
                            // works because the first restricted response already set
                            // IsLocationRestricted, so ProceedRecord now passes the comment to the
                            // service.
                            await DialogHost.Show(view, "RootDialog", async (object obj, DialogClosingEventArgs arg) =>
                            {
                                string comment = (view.DataContext as LocationRestrictionByPassMessageUserControlViewModel).Comment;
                                if (!string.IsNullOrEmpty(comment))
                                {
                                    bypassComment = comment;
                                    result = await Task.Run(()=>ProceedRecord(bypassComment, item));
                                }
                                // The dialog path clears the busy flag itself, which is why the
                                // flag reset after the loop is skipped when a dialog was
                                // requested.
                                IsAwaitingResult = false;
                                bypassMsgRequested = true;
                            });
                    }
                    else
                    {
                        if (result.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            // A recorded member's pairing is taken out of the displayed list so it
                            // cannot be recorded again from this screen.
                            var itemToRemove = MatchingPairList.FirstOrDefault(x => x.GroupPerson != null && x.GroupPerson.Equals(item));
                            if (itemToRemove != null)
                            {
                                Application.Current.Dispatcher.Invoke(() => MatchingPairList.Remove(itemToRemove));   // UISYNC call this on UI dispatcher
                            }
                        }
                    }
                }
                catch (Exception ex)
                {  
                    // One member's failure is logged and the loop moves on to the next member.
                    logger.Error(ex);
                }
            }
            // When the dialog was used, its closing handler has already cleared the busy flag.
            if (!bypassMsgRequested)
            {
                IsAwaitingResult = false;
            }
            return ret;
        }

        /// <summary>
        /// Records the multiface event through the remote service
        /// </summary>
        /// <returns></returns>
        private NCheckResponse<EventReport> ProceedRecord(string bypassComment,GroupPerson groupPerson)
        {
            // Uses the preferred device location for the longitude and latitude sent with the
            // event.
            var loc = GeoLocationWatcher.GetPreferedDeviceLocation();

            byte[] image = null;
            // The member's cropped face is encoded as JPEG bytes. It is sent as the event's raw
            // data and attached to the returned report.
            if (groupPerson.IdentifiedImage != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    groupPerson.IdentifiedImage.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    image = ms.ToArray();
                }
            }

            List<EventIdData> eventIdData = new List<EventIdData>()
            {
                new EventIdData()
                {
                    RawData = image,
                    Peripheral = MultifaceCaptureHelper.Peripheral,
                    PeripheralType = MultifaceCaptureHelper.Peripheral.PeripheralType

                }
            };

            // The UTC offset is sent in whole seconds, so UTC+05:30 gives 19800. The bypass
            // comment goes out only for a member already flagged as location restricted, so the
            // first attempt never carries it.
            var ret = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService")?.RecordMultifaceEvent(eventIdData, groupPerson.Person.PersonID, (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds, DateTime.Now, loc.Longitude, loc.Latitude, groupPerson.IsLocationRestricted ? bypassComment : null);


            // Exactly one of the three status flags ends up true, and the UI can use them to show
            // the member's state.
            if (ret != null && ret.StatusCode == NCheckResponseStatus.LOCATION_RESTRICTED)
            {
                groupPerson.IsRecorded = false;
                groupPerson.IsLocationRestricted = true;
                groupPerson.IsRecordingFailed = false;
            }
            else if (ret != null && ret.StatusCode == NCheckResponseStatus.SUCCESS)
            {
                groupPerson.IsRecorded = true;
                groupPerson.IsLocationRestricted = false;
                groupPerson.IsRecordingFailed = false;

                // The JPEG bytes and the submitted EventIdData are attached to the returned
                // report, but only where the service left EventLogData empty. Listeners to
                // EventReportAvailableEvent then get the image and capture data.
                groupPerson.EventRecorded = ret.ReturnValue;
                groupPerson.EventRecorded.EventImage = image;
                if (groupPerson.EventRecorded.EventLog != null && groupPerson.EventRecorded.EventLog.EventLogData == null)
                {
                    groupPerson.EventRecorded.EventLog.EventLogData = eventIdData;
                }
                if (groupPerson.EventRecorded.UnidentifiedEventLogView != null && groupPerson.EventRecorded.UnidentifiedEventLogView.EventLogData == null)
                {
                    groupPerson.EventRecorded.UnidentifiedEventLogView.EventLogData = eventIdData;
                }

                _eventAggregator.GetEvent<EventReportAvailableEvent>().Publish(groupPerson.EventRecorded);

                logger.Info("Register Multiface event Status: " + ret.StatusCode.ToString());
            }
            else
            {
                groupPerson.IsRecorded = false;
                groupPerson.IsLocationRestricted = false;
                groupPerson.IsRecordingFailed = true;

                logger.Error(ret.StatusDescription);
            }
            return ret;

        }

        /// <summary>
        /// Shows the bypass dialog on the UI dispatcher only if some member is location restricted
        /// and not yet recorded; otherwise it returns null at once. The closing handler copies a
        /// non-empty comment into bypassComment.
        /// </summary>
        private async Task<string> ShouldProceedByPassAsync()
        {
            string bypassComment = null;
            if (GroupPersonList.Any(x=>x.IsLocationRestricted && !x.IsRecorded))
            {
                LocationRestrictionByPassMessageUserControl view = null;
                await System.Windows.Application.Current.Dispatcher.InvokeAsync(new Action(async () =>
                {
                    view = new LocationRestrictionByPassMessageUserControl { DataContext = new LocationRestrictionByPassMessageUserControlViewModel() };
                    await DialogHost.Show(view, "RootDialog", (object obj, DialogClosingEventArgs arg) =>
                    {
                        string comment = (view.DataContext as LocationRestrictionByPassMessageUserControlViewModel).Comment;
                        if (!string.IsNullOrEmpty(comment))
                        {
                            bypassComment = comment;
                        }
                    });
                }));
            }
            return bypassComment;
        }

        /// <summary>
        /// Moves every detected face that has no group member assigned into the helper's
        /// unidentified list, creating that list if needed, and then empties MatchingPairList.
        /// </summary>
        private void MoveUnassignedToUnidentified()
        {
            if (MultifaceCaptureHelper.UnIdentifiedPersonList == null)
            {
                MultifaceCaptureHelper.UnIdentifiedPersonList = new List<IdentifiedPersonView>();
            }
            MultifaceCaptureHelper.UnIdentifiedPersonList.AddRange(
                MatchingPairList.Where(x => x.GroupPerson == null).Select(x => x.IdentifiedPerson).ToList());
            MatchingPairList.Clear();
        }

        /// <summary>
        /// Publishing START_MULTIFACE_ATTENDANCE sends the application back to multi-face capture.
        /// </summary>
        private void OnCaptureMore()
        {
            _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.START_MULTIFACE_ATTENDANCE);
        }

        #endregion





        /// <summary>
        /// Returning true makes Prism reuse this instance, so GroupPersonList and its recorded
        /// flags survive between navigations.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Pairings and rectangles are dropped on leaving because InitializeList rebuilds them from
        /// the helper each time the view is shown.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            IdentifiedImagesRectangles.Clear();
            MatchingPairList.Clear();
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {

            // A different database ID means the group members belong to another registration, so
            // the whole group is discarded and rebuilt from the helper.
            if (settings.RegistrationInfo?.ServiceInfo?.DatabaseID != DBid)
            {
                DBid = settings.RegistrationInfo?.ServiceInfo?.DatabaseID;
                GroupPersonList.Clear();
            }

            // Manual face selection defaults to true when the device setting is missing.
            ManualFaceSelection = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.MANUAL_FACE_SELECTION,true);
            InitializeList();
        }

        /// <summary>
        /// Merges by PersonID: helper members not yet present are added, and local members the
        /// helper no longer has are removed. Members present in both keep their local objects, so
        /// IsRecorded and earlier results survive.
        /// </summary>
        private void InitializeList(bool isCameraSource = false)
        {
            var notExistedPersonList =
                MultifaceCaptureHelper.GroupPersonList.Where(
                    a => GroupPersonList.All(x => x.Person.PersonID != a.Person.PersonID)).ToList();
            var missingFromList = GroupPersonList.Where(
                x => MultifaceCaptureHelper.GroupPersonList.All(a => a.Person.PersonID != x.Person.PersonID)).ToList();

            GroupPersonList.AddRange(notExistedPersonList);
            foreach (var item in missingFromList)
            {
                GroupPersonList.Remove(item);
            }


            MultifaceImage = MultifaceCaptureHelper.MultifaceImage;
            // Each face is cropped first, then matched to an unrecorded member with the same
            // PersonID. A member already marked identified gets no further pair. If two faces
            // match person 42, the first face links to that member and the second face's pair has
            // a null GroupPerson.
            foreach (var ip in MultifaceCaptureHelper.IdentifiedPersonList)
            {
                CreateFaceImage(ip);
                GroupPerson groupPersonToSync = null;
                if (ip.Person != null)
                {
                    groupPersonToSync = GroupPersonList.FirstOrDefault(x =>
                        !x.IsRecorded && x.Person.PersonID == ip.Person.PersonID);
                }
                if (groupPersonToSync != null && !groupPersonToSync.IsIdentified)
                {
                    // The score and image are copied only when the face scores at least as high as
                    // the member's stored score. A member with a higher score stays linked in the
                    // pair without being updated.
                    if (groupPersonToSync.Score <= ip.Score)
                    {
                        groupPersonToSync.IsIdentified = true;
                        groupPersonToSync.Score = ip.Score;
                        groupPersonToSync.IdentifiedImage = ip.IdentifiedImage;
                    }
                }
                else
                {
                    groupPersonToSync = null;
                }
                MatchingPairList.Add(new GroupPerson.MultifaceMatchingPair()
                {
                    IdentifiedPerson = ip,
                    GroupPerson = groupPersonToSync
                });
            }


            // The boxes are drawn after every crop, so the crops come from the clean capture and
            // not from the boxed image.
            CreateIdentifiedRectangles();
        }


        /// <summary>
        /// Left, Top, Right and Bottom are percentages of the capture size, padded by 7 pixels
        /// horizontally and 10 vertically and then clamped to the image. On a 1000x800 image with
        /// Left 20, Right 30, Top 10 and Bottom 25, this gives x 193, y 70, width 114, height 140.
        /// </summary>
        private Bitmap CreateFaceImage(IdentifiedPersonView ip)
        {
            var imageWidth = MultifaceImage.Width;
            var imageHeight = MultifaceImage.Height;

            double left = (imageWidth * ip.Left / 100f) - 7;
            if (left < 0)
            {
                left = 0;
            }
            var top = (imageHeight * ip.Top / 100f) - 10;
            if (top < 0)
            {
                top = 0;
            }
            var right = (imageWidth * ip.Right / 100f) + 7;
            if (right > imageWidth)
            {
                right = imageWidth;
            }
            var bottom = (imageHeight * ip.Bottom / 100f) + 10;
            if (bottom > imageHeight)
            {
                bottom = imageHeight;
            }

            var width = right - left;
            var height = bottom - top;


            var rect = new Rectangle((int)Math.Round(left), (int)Math.Round(top), (int)Math.Round(width), (int)Math.Round(height));
            // The rectangle is stored on the face so CreateIdentifiedRectangles can draw the same
            // box later.
            ip.ImageRectangle = rect;
            // Crops from a copy, and InitializeList uses only ip.IdentifiedImage, not the return
            // value.
            using (var image = new Bitmap(MultifaceImage))
            {
                var cropped = image.Clone(rect, image.PixelFormat);
                ip.IdentifiedImage = cropped;

                return cropped;
            }
        }

        /// <summary>
        /// Draws a 5-pixel green box around each identified face and a red one around each
        /// unidentified face, all on one copy of the capture. Assigning the copy raises the
        /// property change that refreshes the bound image.
        /// </summary>
        private void CreateIdentifiedRectangles()
        {
            var image = new Bitmap(MultifaceImage);
            {
                foreach (var identifiedPerson in MultifaceCaptureHelper.IdentifiedPersonList)
                {
                    using (var graph = Graphics.FromImage(image))
                    {
                        using (var pen = new Pen(Color.Green, 5))
                        {
                            if (!identifiedPerson.IsIdentified)
                            {
                                pen.Color = Color.Red;
                            }
                            graph.DrawRectangle(pen, identifiedPerson.ImageRectangle);
                        }
                    }
                }
                MultifaceImage = image;
            }
        }

        /// <summary>
        /// Unlinks the member from its face pair and resets its identification, score and image, so
        /// a later InitializeList can match it to a face again. A null argument does nothing.
        /// </summary>
        private void RemoveAssignedPerson(GroupPerson person)
        {
            if (person != null)
            {
                try
                {
                    var itemToRemove = MatchingPairList.FirstOrDefault(x =>
                        x.GroupPerson?.Person.PersonID == person.Person.PersonID);
                    if (itemToRemove != null)
                    {
                        itemToRemove.GroupPerson = null;
                        person.IsIdentified = false;
                        person.Score = 0;
                        person.IdentifiedImage = null;
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
        }
    }
}
