/*
 * Handles completed asynchronous data-service calls for one peripheral group and branches on the
 * payload's operation. Most branches act only while the payload is still tracked in their own
 * collection (total_payload, total_payload_count, false_payload_count or payloadReportDictionary)
 * and remove it in most exits, so a late or repeated response is ignored. Register-event responses
 * fill gaps in the returned report from the original request and then either reset after a limit
 * error, open self-enrollment, restart capture for verification, or publish and record the event.
 * Update, self-enroll, cancel and user-image responses log outcomes, set messages, start sync or
 * validation, or update the report row tied to the payload.
 */
using URLUtils = NCheck.Core.Util.URLUtils;
using CefSharp;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using Common.UI.Views;
using MaterialDesignThemes.Wpf;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using NCheck.Core.Util;
using NCheckStandalone;
using CyviLin.Domain;
using CyviLin.Views;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;

namespace CyviLin.ViewModels
{
    public partial class PeripheralGroupUserControlViewModel : BindableBase
    {
        /// <summary>
        /// Handle response received from the API
        /// </summary>
        private async void OnApiResponseReceived(NCheckDataServicePayload payload)
        {
            // Logged for every payload, before any branch checks the operation, so it appears even
            // for operations this handler ignores.
            logger.Info($"API Call Response Received");

            // The payload object itself is the dictionary key; it maps back to the view model that
            // started the registration, which is passed on to later steps.
            if ((payload.Operation == NCheckOperation.REGSITER_EVENT || payload.Operation == NCheckOperation.REGSITER_EVENT) && total_payload.ContainsKey(payload))
            {
                logger.Info($"API Call Response Received: {NCheckOperation.REGSITER_EVENT}");

                var viewModel = total_payload[payload];

                // common section
                NCheckResponse<EventReport> response = null;
                if (payload.Response != null)
                {
                    // An as cast gives null when the response has a different generic type, so
                    // every later check treats a mismatched response like a missing one.
                    response = payload.Response as NCheckResponse<EventReport>;
                }

                // common seciton
                if (response != null && response.StatusCode == NCheckResponseStatus.SUCCESS && response.ReturnValue != null)
                {
                    logger.Info("API Call Response: Register event Status success");
                }
                else
                {
                    logger.Info("API Call Response: Register event not success");
                }

                // A limit error ends processing here: the payload is untracked, group data and
                // results are cleared, and none of the later publish or status steps run. A null
                // response skips this because of the null-conditional check.
                if (response?.StatusCode == NCheckResponseStatus.LIMIT_EXCEEDS)
                {
                    logger.Error(response.StatusDescription);
                    total_payload.Remove(payload);
                    PeripheralGroupInfo.IsDataReady = false;
                    ResetDataInViewModel();
                    PeripheralGroupInfo.Results.Clear();
                    logger.Info($"Identify visitor event process finished.");
                    logger.Info($"Register event process finished.");

                    return;
                }


                // Everything below reads data.RegisterEventIdData, so the request must be
                // RegisterEventData with a non-empty list.
                var data = payload.Request as RegisterEventData;

                // These three document-capture types select the identity entries that supply the
                // fallback event image and gate the image-registration step.
                var identityTypes = new List<PeripheralType>()
                {
                    PeripheralType.IDCardCapture,
                    PeripheralType.PassportCapture,
                    PeripheralType.DriverLicenseCapture
                };
                var idRegisterEventIdData = data.RegisterEventIdData.Where(x => identityTypes.Contains(x.Peripheral.PeripheralType)).ToList();

                // The first entry's peripheral is used unless there are two or more entries, in
                // which case the second one wins; for example, [face, passport] yields the
                // passport peripheral. First() throws on an empty list.
                var peripheral = data.RegisterEventIdData.First().Peripheral;
                if (data.RegisterEventIdData.Count > 1)
                    peripheral = data.RegisterEventIdData[1].Peripheral;


                // Fills fields the server left empty from the request: the event image from the
                // first document capture, and the log data of both the identified and unidentified
                // views from the full request list.
                if (response?.ReturnValue != null)
                {
                    if (response.ReturnValue.EventImage==null && idRegisterEventIdData.Count>0)
                        response.ReturnValue.EventImage = idRegisterEventIdData[0].RawData;
                    if (response.ReturnValue.EventLog != null && response.ReturnValue.EventLog.EventLogData == null)
                        response.ReturnValue.EventLog.EventLogData = data.RegisterEventIdData;

                    if (response.ReturnValue.UnidentifiedEventLogView != null && response.ReturnValue.UnidentifiedEventLogView.EventLogData == null)
                        response.ReturnValue.UnidentifiedEventLogView.EventLogData = data.RegisterEventIdData;



                        // The image-registration step runs only for a positive error event id and
                        // at least one document capture.
                        if (response.ReturnValue.ErrorEventId != null && response.ReturnValue.ErrorEventId > 0 && idRegisterEventIdData != null && idRegisterEventIdData.Count > 0)
                    {
                        OnEventImageRegisteredSuccessfully(response, peripheral, idRegisterEventIdData);
                    }

                }


                // A pending-approval response clears the ready flag, so the group stops treating
                // its data as ready even if no dialog opens.
                if (response?.StatusCode == NCheckResponseStatus.EVENT_PENDING_FOR_APPROVAL)
                {
                    PeripheralGroupInfo.IsDataReady = false;

                    var identificationEvent = idRegisterEventIdData.FirstOrDefault(x => x.Peripheral.PeripheralType == PeripheralType.FACE);
                    // Self-enrollment opens only when allowed and a matching face entry exists;
                    // otherwise flow falls through to the later steps.
                    if (IsSelfEnrollmentAllowed() && identificationEvent != null)
                    {

                        var selfEnroll = new SelfEnrollClientUserControl();
                        var vm = (selfEnroll.DataContext as SelfEnrollClientUserControlViewModel);
                        vm.State = SelfEnrollClientUserControlViewModel.SEState.SESTART;
                        // The WSQ data is converted to a bitmap for display, while the raw bytes
                        // stay on ImageData.
                        vm.Image = ConvertWsqToBmp(identificationEvent.RawData);
                        vm.ImageData = identificationEvent.RawData;

                        // The dialog opens only if the root host is free; awaiting it suspends
                        // this handler until the dialog closes, and the return follows either way,
                        // leaving the payload in total_payload.
                        if (!DialogHost.IsDialogOpen("RootDialog"))
                            await DialogHost.Show(selfEnroll, "RootDialog",
                                                 new DialogClosingEventHandler((sender, args) =>
                                                 {
                                                     
                                                 }));

                        return;
                    }
                }

                // Verification on duplicates needs all of: a location-restricted status, a
                // non-free licence, VerifyOnDuplicate set, and identification mode.
                if (response?.StatusCode == NCheckResponseStatus.LOCATION_RESTRICTED && !_licensingService.IsFree() && _settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.VerifyOnDuplicate && _settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.Mode == PeripheralConfigMode.IDENTIFICATION)
                {
                    logger.Info($"Start verification on duplicate identification");
                    // this is where we need some special handling. We have to ask verification of the same visitor
                    if (PeripheralGroupInfo.PeripheralList.Any(x => x.PeripheralType == PeripheralType.FACE || x.PeripheralType == PeripheralType.FINGER))
                    {
                        // Capture restarts when the first result lacks face data or lacks finger
                        // data; for example, results holding only a face entry pass this check.
                        // The payload is untracked, the timeout restarts and the selection is
                        // dismissed before returning.
                        if (PeripheralGroupInfo.Results != null && PeripheralGroupInfo.Results.Count > 0 && PeripheralGroupInfo.Results[0].RegisterEventIdData != null && !(PeripheralGroupInfo.Results[0].RegisterEventIdData.Any(x => x.Peripheral.PeripheralType == PeripheralType.FACE) && PeripheralGroupInfo.Results[0].RegisterEventIdData.Any(x => x.Peripheral.PeripheralType == PeripheralType.FINGER)))
                        {
                            // we need id
                            PeripheralGroupInfo.IsDataReady = false;
                            PeripheralGroupInfo.NeedVerification = true;
                            total_payload.Remove(payload);
                            StartCommunicationTimeout();
                            PeripheralSelectionDismissed(viewModel, null);
                            return;
                        }

                    }
                    else
                    {
                        logger.Info($"No ID capture devices. Verify on identification failed need ID capture devices.");
                    }

                }

                // Barcode document capture runs on a separate task that is not awaited, so it
                // proceeds alongside the publish and status steps below.
                if (!_licensingService.IsFree())
                {
                    Task.Factory.StartNew(() =>
                    {
                       
                        logger.Info($"Started capture id document with barcode.");
                        StartIDCaptureWithBarcode();
                        logger.Info($"Finished capture id document with barcode.");
                    });
                }


                // Success publishes the event and stops the interval clock with 0, and the image
                // fetch only runs on a non-free licence; any other status, including a null
                // response, stops the clock with 2.
                if (response?.StatusCode == NCheckResponseStatus.SUCCESS)
                {
                    LockReply_DoOnEventPublish(response, peripheral, data);
                    StopIntervalClock(0);

                    if (!_licensingService.IsFree())
                        LockReply_FetchEventImage(response, peripheral, data);

                    
                    
                }
                else
                {
                    StopIntervalClock(2);
                }
                
                // The status update runs for every response that reaches this point, successful or
                // not, and receives the originating view model.
                LockReply_UpdateRegisterEventStatus(response, peripheral, viewModel, data);

                // Removing the payload after all steps means a second delivery of the same payload
                // fails the ContainsKey check above.
                total_payload.Remove(payload);
                
                logger.Info($"Register event process finished.");
                logger.Info($"Register event process finished.");

            }

            // Identified-event updates are matched by membership in total_payload_count, not by a
            // dictionary lookup.
            if (payload.Operation == NCheckOperation.UPDATE_IDENTIFIED_EVENT_DATA && total_payload_count.Contains(payload))
            {
                logger.Info($"API Call Response Received: {NCheckOperation.UPDATE_IDENTIFIED_EVENT_DATA}");

                try
                {
                    NCheckResponse<object> response = null;


                    if (payload.Response != null)
                    {
                        response = payload.Response as NCheckResponse<object>;
                    }

                    if (response != null && response.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        logger.Info("API Call Response: Update identified event data Status success");



                        var uploadIDsAfterUpdate = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.UploadActivitiesAfterUpdate, false);
                        // Document validation is queued on the thread pool and not awaited, so
                        // this handler continues without waiting for it.
                        Task.Run(() => { ValidateDocuments(); });

                    }
                    else
                    {
                        logger.Error("Failed to update identified event");
                    }

                }
                catch (Exception ex)
                {
                    logger.Error("Failed to update identified event");
                    logger.Error(ex);
                }
                finally
                {
                    // The payload is removed in finally so tracking ends even when the response
                    // handling throws.
                    if (total_payload_count.Contains(payload))
                        total_payload_count.Remove(payload);
                }

            }

            // Unidentified-event updates are tracked separately in false_payload_count.
            if (payload.Operation == NCheckOperation.UPDATE_UNIDENTIFIED_EVENT_DATA && false_payload_count.Contains(payload))
            {
                logger.Info($"API Call Response Received: {NCheckOperation.UPDATE_UNIDENTIFIED_EVENT_DATA}");

                try
                {
                    NCheckResponse<object> response = null;


                    if (payload.Response != null)
                    {
                        response = payload.Response as NCheckResponse<object>;
                    }

                    if (response != null && response.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        logger.Info("API Call Response: Update un identified event data Status success");
                        var uploadIDsAfterUpdate = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.UploadActivitiesAfterUpdate, false);
                        // A full sync is requested only when the application is the web client,
                        // the service is not standalone, the UploadActivitiesAfterUpdate setting
                        // is true, and the connection is up. The flags combine both sync
                        // directions with the unidentified log upload.
                        if (string.Compare(_clientInfo.Application, URLUtils.ApplicationConfig.GetApplicationNameFor(URLUtils.ClientType.WebClient)) == 0 && _settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone && uploadIDsAfterUpdate && NCheck.Core.Util.ConnectionUtils.ConnectionStatus == NCheck.Core.Util.ConnectionStatus.CONNECTED)
                        {
                            _eventAggregator.GetEvent<ManualDataSyncEvent>().Publish(SyncOption.CLIENT_TO_SERVER | SyncOption.SERVER_TO_CLIENT | SyncOption.CLIENT_TO_SERVER_UNIDENTIFIED_EVENTLOGS);
                        }
                        logger.Info("Finished updating unidentified event data");


                    }
                    else
                    {
                        logger.Error("Failed to update unidentified event");
                    }

                }
                catch (Exception ex)
                {
                    logger.Error("Failed to update unidentified event");
                    logger.Error(ex);
                }
                finally
                {
                    if (false_payload_count.Contains(payload))
                    {
                        logger.Info("Finished update unidentified event");
                        false_payload_count.Remove(payload);
                    }
                }
                
            }

            // Self-enroll responses are not matched against any tracking collection, so every
            // payload with this operation is handled.
            if (payload.Operation == NCheckOperation.SELF_ENROLL)
            {
                try
                {
                    NCheckResponse<AuthenticationError> response = null;

                    if (payload.Response != null)
                    {
                        response = payload.Response as NCheckResponse<AuthenticationError>;
                    }


                    if (response != null && response.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        // Only OK, DUPLICATE_FOUND and EXTRACTION_ERROR get specific messages; any
                        // other result, and any non-success status, shows the generic enrol
                        // failure.
                        if (response.ReturnValue == AuthenticationError.OK)
                        {
                            PeripheralGroupMessage = Resource.SuccessfullyEnrolled_Str;
                        }
                        else if (response.ReturnValue == AuthenticationError.DUPLICATE_FOUND)
                        {
                            PeripheralGroupMessage = Resource.ImageIsCloselyMatchineWithAnotherUser_Str;
                        }
                        else if (response.ReturnValue == AuthenticationError.EXTRACTION_ERROR)
                        {
                            PeripheralGroupMessage = Resource.FailedToIdentifyCaptureWithEnoughLighting_Str;
                        }
                        else
                        {
                            PeripheralGroupMessage = Resource.FailedToEnroll_Str;
                        }
                        logger.Info($"SELF ENROLL: {response.ReturnValue.ToString()} ");
                    }
                    else
                    {
                        PeripheralGroupMessage = Resource.FailedToEnroll_Str;
                        logger.Error($"SELF ENROLL: Failed to enroll");
                    }

                }
                catch (Exception ex)
                {
                    logger.Error($"SELF ENROLL: Failed to enroll");
                    logger.Error(ex);
                }

            }

            // The report row is looked up before the try block, so it is available in finally to
            // clear its busy state.
            if (payload.Operation == NCheckOperation.CANCEL_LAST_EVENT && payloadReportDictionary.ContainsKey(payload))
            {
                logger.Info($"Cancel event API response received");
                EventReportViewData eventReportVD = payloadReportDictionary[payload];
                try
                {
                    NCheckResponse<long> response = null;


                    if (payload.Response != null)
                    {
                        response = payload.Response as NCheckResponse<long>;
                    }

                    // Only a successful cancel clears the shown info data.
                    if (response != null && response.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        ClearInfoData();
                    }

                    // OPERATION_NOT_ALLOWED publishes a state change that sends the application to
                    // its registration check; a delete error is only logged.
                    if (response.StatusCode == NCheckResponseStatus.OPERATION_NOT_ALLOWED)
                    {
                        logger.Error(response.StatusDescription);
                        _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CHECK_REGISTRATION);
                    }
                    else if (response.StatusCode == NCheckResponseStatus.DELETE_ERROR)
                    {
                        logger.Error(response.StatusDescription);
                    }


                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
                finally
                {
                    // The busy flag is cleared and the entry removed in finally, so the row is
                    // released even when handling throws.
                    eventReportVD.IsBusy = false;
                    payloadReportDictionary.Remove(payload);
                }
            }

            // User-image responses share payloadReportDictionary with cancel responses; the
            // operation check keeps the two apart.
            if (payload.Operation == NCheckOperation.GET_USER_IMAGE && payloadReportDictionary.ContainsKey(payload))
            {
                logger.Info($"Get user API response received");
                EventReportViewData eventReportVD = payloadReportDictionary[payload];
                try
                {
                    NCheckResponse<byte[]> response = null;
                    response = payload.Response as NCheckResponse<byte[]>;
                    if (response != null)
                    {
                        if (response.ReturnValue != null && response.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            if (eventReportVD.Equals(eventReportVD))
                            {
                                try
                                {
                                    // Image.FromStream needs its stream for the image's lifetime,
                                    // so a separate Bitmap copy is made, letting both the stream
                                    // and the source image be disposed.
                                    using (var memoryStream = new MemoryStream(response.ReturnValue))
                                    {
                                        using (var streamImage = System.Drawing.Image.FromStream(memoryStream)) eventReportVD.UserImage = new System.Drawing.Bitmap(streamImage);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A decode failure is logged here without reaching the outer
                                    // catch, and UserImage keeps its earlier value.
                                    logger.Error(ex);
                                }
                            }
                        }
                        else
                        {
                            logger.Error($"Get user image return value null");
                        }
                    }
                    else
                    {
                        logger.Error($"Get user image response null");
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
                finally
                {
                    // The entry is removed in all cases, so a later response for this payload is
                    // ignored.
                    payloadReportDictionary.Remove(payload);
                }
            }
        }
    }
}
