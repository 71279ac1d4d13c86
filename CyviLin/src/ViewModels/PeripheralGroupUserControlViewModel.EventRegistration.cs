/*
 * Turns peripheral captures (face images, barcodes and generic register requests) into event
 * registrations, and sends follow-up work to the data service through the event aggregator.
 * Capture handlers build a RegisterEventData, apply the manual event type and, for the standard
 * client, the restricted-location checks, then publish it on a background task through ImageEvent.
 * Bad or non-compliant face captures go straight to the data service as unidentified data.
 * Data-service requests are NCheckDataServicePayload objects published on
 * NCheckDataServiceRequestEvent, and payloadReportDictionary pairs a payload with the view data
 * its answer belongs to. IsAwaitingForInput and VisitorFeedbackData act as shared gates: while
 * set, handlers drop the capture and just complete the control's result.
 */
using NCheck.Core.Util.URLUtils;
using URLUtils = NCheck.Core.Util.URLUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using CefSharp.Wpf;
using Common.UI;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using Common.UI.Properties;
using Common.UI.ViewModels;
using ControlPanelUI.ViewModels;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util;
using Newtonsoft.Json;
using CyviLin.Domain;
using CyviLin.Events;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;

namespace CyviLin.ViewModels
{
	public partial class PeripheralGroupUserControlViewModel : BindableBase
	{
		/// <summary>
		/// Publishes one UPDATE_IDENTIFIED_EVENT_DATA payload per identified entry, each carrying
		/// the whole returned report as its Request and the response status code in its parameters.
		/// </summary>
		private void OnEventImageRegisteredSuccessfully(NCheckResponse<EventReport> response, Peripheral peripheral, List<EventIdData> eventIdData)
		{
			// References count from 1 in list order and are post-incremented inside the
			// initializer, so three entries get 1, 2 and 3.
			int refNumber = 1;
			foreach (EventIdData eventId in eventIdData)
			{
				Dictionary<string, object> collection = new Dictionary<string, object>
				{
					{ "eventImage", eventId },
					{ "peripheral", eventId.Peripheral },
					{ "statusCode", response.StatusCode },
					{ "eventIdReference", refNumber++ }
				};
				NCheckDataServicePayload eventIdDataPayload = new NCheckDataServicePayload
				{
					ParameterMap = collection,
					Operation = NCheckOperation.UPDATE_IDENTIFIED_EVENT_DATA,
					Request = response.ReturnValue
				};
				// Each payload is added to total_payload_count before it is published, so the list
				// holds every payload this loop sends.
				total_payload_count.Add(eventIdDataPayload);
				_eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(eventIdDataPayload);
			}
		}

		/// <summary>
		/// Completes a waiting peripheral control and attaches an optional status message; anything
		/// that is not a PeripheralBase only logs an error.
		/// </summary>
		private void PeripheralSelectionDismissed(object arg1, string arg2 = null)
		{
			PeripheralBase peripheralBase = arg1 as PeripheralBase;
			if (peripheralBase != null)
			{
				// The message is set before SetResult so it is already in place when the result is
				// signalled.
				peripheralBase.EventStatusMessage = arg2;
				peripheralBase.SetResult(true);
				logger.Info("RegisterEvent: Set result");
			}
			else
			{
				logger.Error("Clould not resolve Reusable peripheral VM");
			}
		}

		public void ExecuteVisitorAppointment()
		{
			// The timer is stopped first so it is not left running while the appointment action
			// executes.
			reCaptureTimer.Stop();
			VisitorFeedbackData.ExecuteVisitorAppointment();
		}

		/// <summary>
		/// Wraps the report for display and asks the data service for the person's image.
		/// </summary>
		public void SetEventReportData(EventReport returnValue)
		{
			EventReportViewData = new EventReportViewData(returnValue, _eventAggregator);
			NCheckDataServicePayload query = new NCheckDataServicePayload
			{
				Operation = NCheckOperation.GET_USER_IMAGE,
				Request = returnValue.EventLog.Person.SystemId
			};
			// The payload instance is the key that lets the image response be matched back to this
			// view data; Dictionary.Add throws if the same key is already present.
			payloadReportDictionary.Add(query, EventReportViewData);
			_eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(query);
		}

		private void CancelLastEvent(object obj)
		{
			logger.Info("Cancelling the last event");
			// Arguments other than EventReportViewData are ignored without logging anything beyond
			// the first line.
			if (obj is EventReportViewData eventReportViewData)
			{
				try
				{
					NCheckDataServicePayload cancelEvent = new NCheckDataServicePayload
					{
						Operation = NCheckOperation.CANCEL_LAST_EVENT
					};
					// Add runs before IsBusy is set, so if Add throws, the catch logs the error
					// and the view data is never marked busy; nothing in this method clears IsBusy
					// afterwards.
					payloadReportDictionary.Add(cancelEvent, eventReportViewData);
					eventReportViewData.IsBusy = true;
					_eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(cancelEvent);
				}
				catch (Exception ex)
				{
					logger.Error(ex);
				}
			}
		}

		/// <summary>
		/// Replaces the visitor feedback with one built from the new report, optionally shows its
		/// HTML page, and restarts the close countdown.
		/// </summary>
		private void OnReceivedEventReport(EventReport returnValue)
		{
			VisitorFeedbackData = new OnViewVisitorFeedbackData(_eventAggregator, returnValue, _settings);
			if (!string.IsNullOrWhiteSpace(VisitorFeedbackData.Address))
			{
				IsVisitorFeedbackDataHTML = true;
				// Trimming both sides leaves exactly one slash at the join, so a server URL
				// "base/" and an address "/page" give "base/page".
				WebBrowser.Load(_settings.RegistrationInfo.ServerUrl.TrimEnd('/') + "/" + VisitorFeedbackData.Address.TrimStart('/'));
			}
			VisitorFeedbackData.ExecuteVisitorAppointmentCommand = new DelegateCommand(ExecuteVisitorAppointment);
			if (string.IsNullOrWhiteSpace(VisitorFeedbackData.CurrentVisit))
			{
				// Falls back to the customer's company; when Customer is null, CurrentVisit stays
				// null.
				VisitorFeedbackData.CurrentVisit = _settings.RegistrationInfo.DeviceInfo.Customer?.Company;
			}
			// The interval is in seconds with a default of 5; zero or negative values are forced
			// to 5, so 0 becomes 5 and then 5000 ms.
			int closeWindowTimer = DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.DialogCloseInterval, 5);
			if (closeWindowTimer <= 0)
			{
				closeWindowTimer = 5;
			}
			if (reCaptureTimer != null)
			{
				// Stop is wrapped in an empty catch so that a failure there still lets the
				// interval be reset and the timer restarted; Stop followed by Start restarts the
				// countdown from the full interval.
				try
				{
					reCaptureTimer.Stop();
				}
				catch (Exception)
				{
				}
				reCaptureTimer.Interval = closeWindowTimer * 1000;
				reCaptureTimer.Start();
			}
		}

		/// <summary>
		/// Serializes device info, service settings and a bearer token for the control panel.
		/// </summary>
		private string BuildControlPanelConfiguration()
		{
			CallBackData callBackData = new CallBackData
			{
				DeviceInfo = _settings.RegistrationInfo.DeviceInfo,
				ServiceSettings = _settings.RegistrationInfo.ServiceSettings
			};
			// If the resolved service is null, text is null and the token becomes "Bearer "
			// followed by nothing.
			string text = Prism.Ioc.ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService")?.GetAccessToken();
			callBackData.DeviceToken = "Bearer " + text;
			return JsonConvert.SerializeObject(callBackData);
		}

		/// <summary>
		/// Returns the current visitor feedback report as JSON, or null when no feedback or report
		/// exists.
		/// </summary>
		private string BuildCallbackMetaInfo()
		{
			if (VisitorFeedbackData?.EventReport != null)
			{
				return JsonConvert.SerializeObject(VisitorFeedbackData.EventReport);
			}
			return null;
		}

		public void ValidatePeripherals()
		{
			// Validation runs only on a non-free license in VERIFICATION mode with no person bound
			// to the device; otherwise HasError and the error text keep their previous values.
			if (!_licensingService.IsFree() && PeripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.VERIFICATION && _settings.RegistrationInfo.DeviceInfo.Person == null)
			{
				if (PeripheralGroupInfo.PeripheralList.Where((Peripheral p) => p.PeripheralType != PeripheralType.UNKNOWN).ToList().Count() > 0)
				{
					// Among known peripherals, at least one finger, iris, user-ID or secret
					// peripheral is required; a face-only group is flagged as an error.
					if (PeripheralGroupInfo.PeripheralList.Where((Peripheral p) => p.PeripheralType == PeripheralType.FINGER || p.PeripheralType == PeripheralType.IRIS || p.PeripheralType == PeripheralType.USER_ID || p.PeripheralType == PeripheralType.SECRET).ToList().Count() < 1)
					{
						HasError = true;
						PeripheralGroupError = NCheck.Core.Resources.Resource.AtleastOnePeripheralIsRequiredForVerification_Str;
					}
					else
					{
						HasError = false;
					}
				}
				else
				{
					HasError = true;
					PeripheralGroupError = NCheck.Core.Resources.Resource.AtleastOnePeripheralIsRequiredForIdentification_Str;
				}
			}
			// Counts are recomputed on every call, whether or not validation ran.
			FpScannerCount = ReusableFingerCollection.Count();
			UserIdScannerCount = ReusableUserIdScannerCollection.Count();
			CameraCount = ReusableCameraCollection.Count();
			IrisScannerCount = ReusableIrisCollection.Count();
			ExternalScannerCount = ReusableExternalScannerCollection.Count();
			PasswordScannerCount = ReusablePasswordScannerCollection.Count();
			FpScannerAndIrisCountCount = FpScannerCount + IrisScannerCount + ExternalScannerCount;
			// User-ID and password scanners do not count here, so a group with only a keyboard
			// scanner has IsZeroPeripheral true.
			IsZeroPeripheral = CameraCount + FpScannerAndIrisCountCount <= 0;
		}

		public void StopAllPeripherals()
		{
			// Each loop iterates over a ToList copy because it removes items from the live
			// collection; removing while enumerating the collection itself would throw.
			foreach (ReusableCameraUserControlViewModel item in ReusableCameraCollection.ToList())
			{
				// Handlers are detached before StopCapturing so events raised while stopping no
				// longer reach this view model.
				item.OnImageCapturedEvent -= OnCameraImageCaptured;
				item.OnBarcodeCapturedEvent -= OnCameraBarcodeCaptured;
				item.OnCaptureSettingsChangedEvent -= OnCaptureSettingsChanged;
				item.StopCapturing();
				ReusableCameraCollection.Remove(item);
			}
			foreach (ReusableFingerUserControlViewModel item2 in ReusableFingerCollection.ToList())
			{
				item2.OnImageCapturedEvent -= OnFpFingerImageCaptured;
				item2.StopCapturing();
				ReusableFingerCollection.Remove(item2);
			}
			foreach (ReusableIrisUserControlViewModel item3 in ReusableIrisCollection.ToList())
			{
				item3.OnImageCapturedEvent -= OnIrisImageCaptured;
				item3.StopCapturing();
				ReusableIrisCollection.Remove(item3);
			}
			foreach (ReusableKeyboardUserControlViewModel item4 in ReusableUserIdScannerCollection.ToList())
			{
				item4.OnUserIdSubmitEvent -= OnUserIdSubmit;
				item4.StopCapturing();
				ReusableUserIdScannerCollection.Remove(item4);
			}
			foreach (ReusablePasswordUserControlViewModel item5 in ReusablePasswordScannerCollection.ToList())
			{
				item5.OnPasswordSubmitEvent -= OnPasswordSubmit;
				ReusablePasswordScannerCollection.Remove(item5);
			}
			foreach (ReusableExternalPeripheralUserControlViewModel item6 in ReusableExternalScannerCollection.ToList())
			{
				item6.OnImageCapturedEvent -= OnExternalImageCaptured;
				item6.StopCapturing();
				ReusableExternalScannerCollection.Remove(item6);
			}
		}

		private void RegisterEvent(RegisterEventData registerEventInfo, PeripheralBase ctrl, int? respondedPeripheralId = null)
		{
			// While input is awaited or visitor feedback is showing, the request is dropped and
			// the control is released at once.
			if (IsAwaitingForInput || VisitorFeedbackData != null)
			{
				ctrl.SetResult(true);
				return;
			}
			if (!IsAwaitingForInput)
			{
				try
				{
					if (ManualEventData != null)
					{
						// A manual event selection overrides the event type supplied by the
						// caller.
						registerEventInfo.EventType = ManualEventData.EventType;
					}
					if (string.Compare(_clientInfo.Application, URLUtils.ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0)
					{
						List<RestrictedLocation> restrictedLocations = _settings.RegistrationInfo.RestrictedLocations;
						// With restricted locations configured but location permission not
						// granted, the event is refused with a status message.
						if (restrictedLocations.Count > 0 && GeoLocationWatcher.Permission != System.Device.Location.GeoPositionPermission.Granted)
						{
							ctrl.EventStatusMessage = NCheck.Core.Resources.Resource.LocationPermissionsDeniedForApplication_Str;
							ctrl.SetResult(true);
							return;
						}
						PhysicalLocation preferedDeviceLocation = GeoLocationWatcher.GetPreferedDeviceLocation();
						if (!Domain.Util.CheckInsideRestrictedArea(preferedDeviceLocation.Latitude, preferedDeviceLocation.Longitude, restrictedLocations))
						{
							// Outside every area, the first location that allows bypass opens the
							// bypass confirmation, which takes over the request. When none allows
							// bypass, control falls through and the event is published as usual.
							foreach (RestrictedLocation item in restrictedLocations)
							{
								if (item.AllowBypass)
								{
									ShowLocationBypassConfirmation(ctrl, registerEventInfo);
									return;
								}
							}
						}
					}
					// Publishing runs on a thread-pool task so the caller returns at once;
					// exceptions thrown inside the task are not caught by the surrounding catch.
					// The status message is cleared only after Publish returns.
					Task.Run(delegate
					{
						_eventAggregator.GetEvent<ImageEvent>().Publish((ctrl, registerEventInfo));
						ctrl.EventStatusMessage = null;
					});
				}
				catch (Exception ex)
				{
					logger.Error(ex);
					ctrl.SetResult(false);
				}
			}
		}

		private void OnCameraImageCaptured(BiometricResultEventArgs resultEventArgs, ReusableCameraUserControlViewModel ctrl, List<ComplianceValue> compliance)
		{
			if (IsAwaitingForInput || VisitorFeedbackData != null)
			{
				ctrl.SetResult(true);
				return;
			}
			if (!IsAwaitingForInput)
			{
				try
				{
					// The camera's hardware ID is matched against the PeripheralCode of FACE
					// peripherals; if nothing matches, peripheral is null and the event is sent
					// without one.
					string registeredId = ((ICaptureDevice)ctrl.CurrentCamera.Camera).HardwareId;
					Peripheral peripheral = PeripheralGroupInfo.PeripheralList.Where((Peripheral p) => p.PeripheralType != PeripheralType.UNKNOWN).ToList().Where(delegate(Peripheral p)
					{
						if (p.PeripheralType == PeripheralType.FACE || p.PeripheralType == PeripheralType.UNKNOWN)
						{
							return p.PeripheralCode == registeredId;
						}
						return false;
					}).FirstOrDefault();
					// Keeps only compliance values that are non-zero; a null list becomes an empty
					// one.
					List<ComplianceValue> compliance2 = compliance?.Where((ComplianceValue c) => c.Value != 0).ToList() ?? new List<ComplianceValue>();
					// A BadObject result or any non-zero compliance value routes the capture to
					// the unidentified path instead of registration.
					if (resultEventArgs.Result == BiometricResult.BadObject || compliance2?.Count > 0)
					{
						// Ensures a BadObject capture carries a NONE entry even when no compliance
						// value failed, without adding a duplicate.
						if (resultEventArgs.Result == BiometricResult.BadObject && !compliance2.Any((ComplianceValue c) => c.Type == ComplianceValueType.NONE))
						{
							compliance2.Add(new ComplianceValue(ComplianceValueType.NONE, 0, 0, FacePropertyDetectionModes.NONE));
						}
						PhysicalLocation preferedDeviceLocation = GeoLocationWatcher.GetPreferedDeviceLocation();
						Dictionary<string, object> collection = new Dictionary<string, object>
						{
							{ "time", DateTime.Now },
							{ "timeZone", (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds },
							{ "address", preferedDeviceLocation.Address },
							{ "lat", preferedDeviceLocation.Latitude },
							{ "lon", preferedDeviceLocation.Longitude },
							{
								"unidentifiedtype",
								ErrorEventType.BAD_OBJECT
							}
						};
						NCheckDataServicePayload unknowneventIdDataPayload = new NCheckDataServicePayload
						{
							ParameterMap = collection,
							Operation = NCheckOperation.MULTIFACE_UPDATE_UNIDENTIFIED_DATA,
							Request = new List<UnIdentifiedIdData>
							{
								new UnIdentifiedIdData
								{
									RawData = ((resultEventArgs.EventIdData.Count > 0) ? resultEventArgs.EventIdData[0].RawData : null),
									Peripheral = peripheral,
									TemplateData = resultEventArgs.EventIdData[0].TemplateData,
									ComplianceValues = compliance2,
									IdDataSubType = PeripheralType.FACE,
									EventIdReference = 0
								}
							}
						};
						logger.Info("Publish payload to data service to register Unidentified event");
						_eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(unknowneventIdDataPayload);
						// The control is released as soon as the unidentified payload is
						// published; no registration follows.
						ctrl.SetResult(true);
					}
					else
					{
						// Registration keeps the full compliance list on the ID data, while
						// NonCompliance lists only the types of non-zero values, or is null when
						// compliance is null.
						RegisterEventData registerEventInfo = new RegisterEventData
						{
							Time = DateTime.Now,
							TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
							RegisterEventIdData = new List<EventIdData>
							{
								new EventIdData
								{
									RawData = ((resultEventArgs.EventIdData.Count > 0) ? resultEventArgs.EventIdData[0].RawData : null),
									PeripheralType = PeripheralType.FACE,
									Peripheral = peripheral,
									TemplateData = resultEventArgs.EventIdData[0].TemplateData,
									ComplianceValues = compliance
								}
							},
							NonCompliance = ((compliance != null) ? (from c in compliance
								where c.Value != 0
								select c.Type).ToList() : null)
						};
						if (ManualEventData != null)
						{
							registerEventInfo.EventType = ManualEventData.EventType;
						}
						// Applies the same restricted-location checks as RegisterEvent before
						// publishing.
						if (string.Compare(_clientInfo.Application, URLUtils.ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0)
						{
							List<RestrictedLocation> restrictedLocations = _settings.RegistrationInfo.RestrictedLocations;
							if (restrictedLocations.Count > 0 && GeoLocationWatcher.Permission != System.Device.Location.GeoPositionPermission.Granted)
							{
								ctrl.EventStatusMessage = NCheck.Core.Resources.Resource.LocationPermissionsDeniedForApplication_Str;
								ctrl.SetResult(true);
								return;
							}
							PhysicalLocation preferedDeviceLocation = GeoLocationWatcher.GetPreferedDeviceLocation();
							if (!Domain.Util.CheckInsideRestrictedArea(preferedDeviceLocation.Latitude, preferedDeviceLocation.Longitude, restrictedLocations))
							{
								foreach (RestrictedLocation item in restrictedLocations)
								{
									if (item.AllowBypass)
									{
										ShowLocationBypassConfirmation(ctrl, registerEventInfo);
										return;
									}
								}
							}
						}
						Task.Run(delegate
						{
							_eventAggregator.GetEvent<ImageEvent>().Publish((ctrl, registerEventInfo));
							ctrl.EventStatusMessage = null;
						});
					}
				}
				catch (Exception ex)
				{
					logger.Error(ex);
					ctrl.SetResult(false);
				}
			}
		}

		private void OnCameraBarcodeCaptured(string s, ReusableCameraUserControlViewModel ctrl)
		{
			// Unlike the other handlers, only IsAwaitingForInput is checked here, so barcodes are
			// still registered while visitor feedback is shown.
			if (IsAwaitingForInput)
			{
				ctrl.SetResult(true);
				return;
			}
			if (!IsAwaitingForInput)
			{
				try
				{
					// The camera control must have a BARCODE peripheral. If it does not, the group
					// message is set and the method returns without setting the control's result.
					ctrl.Peripheral.TryGetValue(PeripheralType.BARCODE, out var value);
					if (value == null)
					{
						logger.Info("Peripheral may either disabled or not registered");
						PeripheralGroupMessage = NCheck.Core.Resources.Resource.PeripheralMayEitherDisabledOrNotRegistered_Str;
						return;
					}
					RegisterEventData registerEventInfo = new RegisterEventData
					{
						Time = DateTime.Now,
						TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
						RegisterEventIdData = new List<EventIdData>
						{
							new EventIdData
							{
								// The barcode text, encoded as UTF-8, serves as both template and
								// raw data, and the peripheral is copied into a new instance with
								// four of its fields.
								TemplateData = Encoding.UTF8.GetBytes(s),
								PeripheralType = value.PeripheralType,
								Peripheral = new Peripheral
								{
									PeripheralID = value.PeripheralID,
									PeripheralType = value.PeripheralType,
									PeripheralCode = value.PeripheralCode,
									PeripheralName = value.PeripheralName
								},
								RawData = Encoding.UTF8.GetBytes(s)
							}
						}
					};
					if (ManualEventData != null)
					{
						registerEventInfo.EventType = ManualEventData.EventType;
					}
					// The location checks repeat those in RegisterEvent, so a change to the rules
					// must be made in all three handlers.
					if (string.Compare(_clientInfo.Application, URLUtils.ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0)
					{
						List<RestrictedLocation> restrictedLocations = _settings.RegistrationInfo.RestrictedLocations;
						if (restrictedLocations.Count > 0 && GeoLocationWatcher.Permission != System.Device.Location.GeoPositionPermission.Granted)
						{
							ctrl.EventStatusMessage = NCheck.Core.Resources.Resource.LocationPermissionsDeniedForApplication_Str;
							ctrl.SetResult(true);
							return;
						}
						PhysicalLocation preferedDeviceLocation = GeoLocationWatcher.GetPreferedDeviceLocation();
						if (!Domain.Util.CheckInsideRestrictedArea(preferedDeviceLocation.Latitude, preferedDeviceLocation.Longitude, restrictedLocations))
						{
							foreach (RestrictedLocation item in restrictedLocations)
							{
								if (item.AllowBypass)
								{
									ShowLocationBypassConfirmation(ctrl, registerEventInfo);
									return;
								}
							}
						}
					}
					Task.Run(delegate
					{
						_eventAggregator.GetEvent<ImageEvent>().Publish((ctrl, registerEventInfo));
						ctrl.EventStatusMessage = null;
					});
				}
				catch (Exception ex)
				{
					logger.Error(ex);
					ctrl.SetResult(false);
				}
			}
		}
	}
}
