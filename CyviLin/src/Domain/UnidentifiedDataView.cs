/*
 * Holds the state behind a screen where a guard settles one event report: finding a person by
 * code, showing their images, and recording what happened. Requests and replies travel only
 * through the Prism event aggregator. SearchUser and the action methods each publish a payload and
 * keep a reference to it. OnDataServiceResponse, run on the UI thread, handles only replies that
 * match one of those kept payloads. A successful search sets Person, which loads both images.
 * CheckIn, CheckOut and BlackList read Person, so a search must succeed before they run. A
 * successful recording updates the report view data and closes the dialog.
 */
#pragma warning disable 
#pragma warning disable RCS1102, RCS1109, RCS1129, RECS0018, RCS1145, RCS1102, RCS1158, RCS1163, RCS1169, RCS1159, RCS1246, PH_S004, IDE0049, IDE1006, IDE0044, IDE0060, IDE0088, IDE0057, IDE1006, IDE0060
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Common.UI.EventAggregators;
using MaterialDesignThemes.Wpf;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using CyviLin.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace CyviLin.Domain;

public class UnidentifiedDataView : BindableBase
{
	/// <summary>
	/// One logger for the whole class, created in the static constructor.
	/// </summary>
	private static readonly ILogger logger;

	private Person? person;

	private string? code;

	private int matchingScore;

	private Bitmap? matchingImage;

	private string? dataErrorMessage;

	private Bitmap? profImage;

	private DateTime eventTime;

	private bool isEnroll;

	private bool isCodeEditEnable;

	private string? errorMessage;

	private bool showEventActions;

	private bool isClearEnabled;

	private bool isUnidentifiedActionEnabled;

	private bool isFalseMatchActionEnabled;

	private bool enableUnidentifiedAndFalseMatch;

	/// <summary>
	/// The report wrapper passed to the constructor, which OnDataServiceResponse updates once a
	/// recording succeeds.
	/// </summary>
	private EventReportViewData reportViewData;

	/// <summary>
	/// Taken from reportViewData once in the constructor and never replaced, because EventReport
	/// has no setter.
	/// </summary>
	private EventReport eventReport;

	private CloseMatch? closeMatch;

	private IEventAggregator eventAggregator;

	/// <summary>
	/// The last search request that was published. Replies are matched against it with Equals, so a
	/// reply to an older or unrelated request is ignored.
	/// </summary>
	private NCheckDataServicePayload? searchPersonPayload;

	/// <summary>
	/// The last recording request that was published. Each action method overwrites it, so only the
	/// reply to the latest action is handled.
	/// </summary>
	private NCheckDataServicePayload? recordEventPayload;

	private ICommand? serchUserCommand;

	private ICommand? checkInCommand;

	private ICommand? checkOutCommand;

	private ICommand? blackListCommand;

	private ICommand? clearPersonCommand;

	private ICommand? unidentifiedCommand;

	private ICommand? falseMatchCommand;

	/// <summary>
	/// Setting a person also raises a change for IsBlocked, because that property is computed from
	/// Person and has no field of its own. It then decodes the thumbnail into ProfImage, so
	/// clearing Person to null clears the profile image too.
	/// </summary>
	public Person? Person
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return person;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref person, value, "Person");
			RaisePropertyChanged("IsBlocked");
			LoadProfileImage();
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void LoadProfileImage()
	{
		// Cleared first so a failed decode or a missing thumbnail never leaves the previous
		// person's picture on screen.
		ProfImage = null;
		if (Person != null)
		{
			try
			{
				if (Person!.thumbnail != null)
				{
					using MemoryStream memoryStream = new MemoryStream(Person!.thumbnail);
					using Image image = Image.FromStream(memoryStream);
					// The decoded image is copied into a new Bitmap, because an image from
					// Image.FromStream depends on its stream, and that stream is disposed at the
					// end of this block.
					ProfImage = new Bitmap(image);
				}
				return;
			}
			catch (Exception ex)
			{
				// A thumbnail that cannot be decoded is only logged. ProfImage stays null and the
				// exception goes no further.
				logger.Error((object)ex);
				return;
			}
		}
	}

	public string? Code
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return code;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref code, value, "Code");
		}
	}

	public int MatchingScore
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return matchingScore;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref matchingScore, value, "MatchingScore");
		}
	}

	public Bitmap? MatchingImage
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return matchingImage;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref matchingImage, value, "MatchingImage");
		}
	}

	public string? DataErrorMessage
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return dataErrorMessage;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref dataErrorMessage, value, "DataErrorMessage");
		}
	}

	public Bitmap? ProfImage
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return profImage;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref profImage, value, "ProfImage");
		}
	}

	public bool IsBlocked
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			// A missing person counts as not blocked.
			if (Person != null)
			{
				return Person!.Blocked;
			}
			return false;
		}
	}

	public DateTime EventTime
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return eventTime;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref eventTime, value, "EventTime");
		}
	}

	public bool IsEnroll
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return isEnroll;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref isEnroll, value, "IsEnroll");
		}
	}

	public bool IsCodeEditEnable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return isCodeEditEnable;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref isCodeEditEnable, value, "IsCodeEditEnable");
		}
	}

	public string? ErrorMessage
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return errorMessage;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref errorMessage, value, "ErrorMessage");
		}
	}

	public bool ShowEventActions
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return showEventActions;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref showEventActions, value, "ShowEventActions");
		}
	}

	public bool IsClearEnabled
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return isClearEnabled;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref isClearEnabled, value, "IsClearEnabled");
		}
	}

	public bool IsUnidentifiedActionEnabled
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return isUnidentifiedActionEnabled;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref isUnidentifiedActionEnabled, value, "IsUnidentifiedActionEnabled");
		}
	}

	public bool IsFalseMatchActionEnabled
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return isFalseMatchActionEnabled;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref isFalseMatchActionEnabled, value, "IsFalseMatchActionEnabled");
		}
	}

	public bool EnableUnidentifiedAndFalseMatch
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return enableUnidentifiedAndFalseMatch;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref enableUnidentifiedAndFalseMatch, value, "EnableUnidentifiedAndFalseMatch");
		}
	}

	public EventReport EventReport
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return eventReport;
		}
	}

	public CloseMatch? CloseMatch
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return closeMatch;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetProperty(ref closeMatch, value, "CloseMatch");
		}
	}

	/// <summary>
	/// The command properties have plain setters with no change notification. They are assigned
	/// once in the constructor, before any view binds to them.
	/// </summary>
	public ICommand? SerchUserCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return serchUserCommand;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			serchUserCommand = value;
		}
	}

	public ICommand? CheckInCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return checkInCommand;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			checkInCommand = value;
		}
	}

	public ICommand? CheckOutCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return checkOutCommand;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			checkOutCommand = value;
		}
	}

	public ICommand? BlackListCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return blackListCommand;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			blackListCommand = value;
		}
	}

	public ICommand? ClearPersonCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return clearPersonCommand;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			clearPersonCommand = value;
		}
	}

	public ICommand? UnidentifiedCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return unidentifiedCommand;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			unidentifiedCommand = value;
		}
	}

	public ICommand? FalseMatchCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return falseMatchCommand;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			falseMatchCommand = value;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public UnidentifiedDataView(IEventAggregator eventAggregator, EventReportViewData report)
	{
		reportViewData = report;
		eventReport = report.EventReport;
		this.eventAggregator = eventAggregator;
		// Replies are delivered on the UI thread, so the handler can set bound properties
		// directly. The subscription is removed only in the finalizer.
		this.eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(OnDataServiceResponse, ThreadOption.UIThread);
		SerchUserCommand = new DelegateCommand(SearchUser);
		ClearPersonCommand = new DelegateCommand<object>(ClearPerson);
		CheckInCommand = new DelegateCommand(CheckIn);
		CheckOutCommand = new DelegateCommand(CheckOut);
		BlackListCommand = new DelegateCommand(BlackList);
		UnidentifiedCommand = new DelegateCommand(Unidentified);
		FalseMatchCommand = new DelegateCommand(FalseMatch);
		// All action switches start off. ClearPerson is what turns on either the unidentified
		// action or the false-match action.
		IsClearEnabled = false;
		IsFalseMatchActionEnabled = false;
		IsUnidentifiedActionEnabled = false;
		EnableUnidentifiedAndFalseMatch = false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ClearPerson(object obj)
	{
		// When the view passes its parent view model as the command parameter, that model's
		// selected entry is also cleared. Any other parameter, including null, skips this step.
		if (obj is UnIdentifiedEventsEditUserControlViewModel unIdentifiedEventsEditUserControlViewModel)
		{
			unIdentifiedEventsEditUserControlViewModel.SelectedUnidentifiedViewFromXaml = null;
		}
		Person = null;
		MatchingImage = null;
		EnableUnidentifiedAndFalseMatch = true;
		List<CloseMatch?>? list = null;
		// Unlike the action methods, this checks the event log's close matches before those of the
		// unidentified view. The first non-empty list found is used.
		if (EventReport!.EventLog != null && EventReport!.EventLog.CloseMatches != null && EventReport!.EventLog.CloseMatches!.Count > 0)
		{
			list = EventReport!.EventLog.CloseMatches;
		}
		else if (EventReport!.UnidentifiedEventLogView != null && EventReport!.UnidentifiedEventLogView.CloseMatches != null && EventReport!.UnidentifiedEventLogView.CloseMatches!.Count > 0)
		{
			list = EventReport!.UnidentifiedEventLogView.CloseMatches;
		}
		// Exactly one close match enables the false-match action. Several matches, or none, enable
		// the unidentified action instead. For example, 1 match gives FalseMatch on and
		// Unidentified off, while 3 matches or 0 give FalseMatch off and Unidentified on.
		if (list != null && list.Count > 0)
		{
			if (list.Count == 1)
			{
				IsFalseMatchActionEnabled = true;
				IsUnidentifiedActionEnabled = false;
			}
			else
			{
				IsFalseMatchActionEnabled = false;
				IsUnidentifiedActionEnabled = true;
			}
		}
		else
		{
			IsFalseMatchActionEnabled = false;
			IsUnidentifiedActionEnabled = true;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void FalseMatch()
	{
		logger.Info((object)"Do unidentified event by guard");
		// An ErrorEventId is sent only when it is positive: null and 0 both become -1 in the test
		// and are sent as null, while 42 is sent as 42. ValidEventId works the same way through
		// the lifted comparison, so a missing or non-positive EventLogID is sent as null.
		RegisterEventData request = new RegisterEventData
		{
			RegisterEventIdData = new List<EventIdData>(),
			ErrorEventId = ((EventReport?.ErrorEventId.GetValueOrDefault(-1L) > 0) ? EventReport?.ErrorEventId : null),
			ValidEventId = ((EventReport?.EventLog?.EventLogID > 0) ? EventReport?.EventLog?.EventLogID : null),
			Origin = EventOrigin.GUARD,
			ErrorEventType = ErrorEventType.UNIDENTIFIED
		};
		// Close-match ids come from the unidentified view when it has any, and otherwise from the
		// event log. If neither has matches, MatchingDetails stays unset.
		if (EventReport!.UnidentifiedEventLogView != null && EventReport!.UnidentifiedEventLogView.CloseMatches != null && EventReport!.UnidentifiedEventLogView.CloseMatches!.Count > 0)
		{
			request.MatchingDetails = new List<MatchingDetails>();
			foreach (CloseMatch item2 in EventReport!.UnidentifiedEventLogView.CloseMatches)
			{
				request.MatchingDetails!.Add(new MatchingDetails
				{
					CloseMatchDataId = item2.CloseMatchID
				});
			}
		}
		else if (EventReport!.EventLog != null && EventReport!.EventLog.CloseMatches != null && EventReport!.EventLog.CloseMatches!.Count > 0)
		{
			request.MatchingDetails = new List<MatchingDetails>();
			foreach (CloseMatch current in EventReport!.EventLog!.CloseMatches!)
			{
				request.MatchingDetails!.Add(new MatchingDetails
				{
					CloseMatchDataId = current.CloseMatchID
				});
			}
		}
		// The payload is stored before it is published, so OnDataServiceResponse can recognise its
		// reply.
		recordEventPayload = new NCheckDataServicePayload
		{
			Operation = NCheckOperation.GUARD_RECORD_EVENTLOG,
			Request = request
		};
		eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(recordEventPayload);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void Unidentified()
	{
		logger.Info((object)"Do unidentified event by guard");
		// Without an event log nothing is published, and the command does nothing.
		if (EventReport!.EventLog != null)
		{
			// Each close match adds its employee code, score, id and threshold. A missing
			// threshold is sent as 0.
			List<MatchingDetails>? list = new List<MatchingDetails>();
			if (EventReport!.EventLog.CloseMatches != null && EventReport!.EventLog.CloseMatches.Count > 0)
			{
				foreach (CloseMatch? closeMatch in EventReport!.EventLog.CloseMatches)
				{
					list.Add(new MatchingDetails
					{
						EmployeeCode = closeMatch!.Person?.EmployeeCode,
						Score = closeMatch!.Score,
						AuthentionDataId = closeMatch!.CloseMatchID,
						Threshold = closeMatch!.Threshold ?? 0
					});
				}
			}
			// The original event data and log id are sent with the matches. More than one match
			// records MULTIPLE_MATCHING; zero or one records UNIDENTIFIED. For example, 2 matches
			// give MULTIPLE_MATCHING, and 1 gives UNIDENTIFIED.
			recordEventPayload = new NCheckDataServicePayload
			{
				Operation = NCheckOperation.GUARD_RECORD_EVENTLOG,
				Request = new RegisterEventData
				{
					RegisterEventIdData = EventReport!.EventLog.EventLogData,
					ValidEventId = EventReport!.EventLog.EventLogID,
					Origin = EventOrigin.GUARD,
					MatchingDetails = list,
					ErrorEventType = ((list.Count > 1) ? ErrorEventType.MULTIPLE_MATCHING : ErrorEventType.UNIDENTIFIED)
				}
			};
			eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(recordEventPayload);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void BlackList()
	{
		logger.Info((object)"Do black list event by guard");
		// Uses the same id filtering as FalseMatch. It also sends the current person's PersonID,
		// so Person must already be set by a successful search.
		RegisterEventData request = new RegisterEventData
		{
			RegisterEventIdData = new List<EventIdData>(),
			ErrorEventId = ((EventReport?.ErrorEventId.GetValueOrDefault(-1L) > 0) ? EventReport?.ErrorEventId : null),
			ValidEventId = ((EventReport?.EventLog?.EventLogID > 0) ? EventReport?.EventLog?.EventLogID : null),
			PersonID = Person!.PersonID,
			Origin = EventOrigin.GUARD,
			ErrorEventType = ErrorEventType.BLACKLIST
		};
		// Matches are collected the same way as in FalseMatch, preferring the unidentified view's
		// list and sending only close-match ids.
		if (EventReport!.UnidentifiedEventLogView != null && EventReport!.UnidentifiedEventLogView.CloseMatches != null && EventReport!.UnidentifiedEventLogView.CloseMatches!.Count > 0)
		{
			request.MatchingDetails = new List<MatchingDetails>();
			foreach (CloseMatch item2 in EventReport!.UnidentifiedEventLogView.CloseMatches)
			{
				request.MatchingDetails!.Add(new MatchingDetails
				{
					CloseMatchDataId = item2.CloseMatchID
				});
			}
		}
		else if (EventReport!.EventLog != null && EventReport!.EventLog.CloseMatches != null && EventReport!.EventLog.CloseMatches!.Count > 0)
		{
			request.MatchingDetails = new List<MatchingDetails>();
			foreach (CloseMatch current in EventReport!.EventLog!.CloseMatches!)
			{
				request.MatchingDetails!.Add(new MatchingDetails
				{
					CloseMatchDataId = current.CloseMatchID
				});
			}
		}
		recordEventPayload = new NCheckDataServicePayload
		{
			Operation = NCheckOperation.GUARD_RECORD_EVENTLOG,
			Request = request
		};
		eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(recordEventPayload);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void CheckOut()
	{
		logger.Info((object)"Do Check out event by guard");
		// Records a CHECKOUT for the searched person, with their employee code and PersonID.
		// ErrorEventId and ValidEventId are filtered to positive values as in FalseMatch.
		RegisterEventData request = new RegisterEventData
		{
			RegisterEventIdData = new List<EventIdData>(),
			ErrorEventId = ((EventReport?.ErrorEventId.GetValueOrDefault(-1L) > 0) ? EventReport?.ErrorEventId : null),
			ValidEventId = ((EventReport?.EventLog?.EventLogID > 0) ? EventReport?.EventLog?.EventLogID : null),
			EmployeeCode = Person!.EmployeeCode,
			PersonID = Person!.PersonID,
			EventType = EventType.CHECKOUT,
			Origin = EventOrigin.GUARD
		};
		if (EventReport!.UnidentifiedEventLogView != null && EventReport!.UnidentifiedEventLogView.CloseMatches != null && EventReport!.UnidentifiedEventLogView.CloseMatches!.Count > 0)
		{
			request.MatchingDetails = new List<MatchingDetails>();
			foreach (CloseMatch item2 in EventReport!.UnidentifiedEventLogView.CloseMatches)
			{
				request.MatchingDetails!.Add(new MatchingDetails
				{
					CloseMatchDataId = item2.CloseMatchID
				});
			}
		}
		else if (EventReport!.EventLog != null && EventReport!.EventLog.CloseMatches != null && EventReport!.EventLog.CloseMatches!.Count > 0)
		{
			request.MatchingDetails = new List<MatchingDetails>();
			foreach (CloseMatch current in EventReport!.EventLog!.CloseMatches!)
			{
				request.MatchingDetails!.Add(new MatchingDetails
				{
					CloseMatchDataId = current.CloseMatchID
				});
			}
		}
		recordEventPayload = new NCheckDataServicePayload
		{
			Operation = NCheckOperation.GUARD_RECORD_EVENTLOG,
			Request = request
		};
		eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(recordEventPayload);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void CheckIn()
	{
		logger.Info((object)"Do Check in event by guard");
		// Records a CHECKIN for the searched person. The request is built the same way as in
		// CheckOut, apart from the event type.
		RegisterEventData request = new RegisterEventData
		{
			RegisterEventIdData = new List<EventIdData>(),
			ErrorEventId = ((EventReport?.ErrorEventId.GetValueOrDefault(-1L) > 0) ? EventReport?.ErrorEventId : null),
			ValidEventId = ((EventReport?.EventLog?.EventLogID > 0) ? EventReport?.EventLog?.EventLogID : null),
			EmployeeCode = Person!.EmployeeCode,
			PersonID = Person!.PersonID,
			EventType = EventType.CHECKIN,
			Origin = EventOrigin.GUARD
		};
		// Only in this branch does each match carry more than its id: person id, score, and the
		// match person's employee code. The event-log branch below sends ids alone.
		if (EventReport!.UnidentifiedEventLogView != null && EventReport!.UnidentifiedEventLogView.CloseMatches != null && EventReport!.UnidentifiedEventLogView.CloseMatches!.Count > 0)
		{
			request.MatchingDetails = new List<MatchingDetails>();
			foreach (CloseMatch item2 in EventReport!.UnidentifiedEventLogView.CloseMatches)
			{
				request.MatchingDetails!.Add(new MatchingDetails
				{
					CloseMatchDataId = item2.CloseMatchID,
					PersonID = item2.PersonId,
					Score = item2.Score,
					AuthentionDataId = item2.CloseMatchID,
					EmployeeCode = item2.Person!.EmployeeCode
				});
			}
		}
		else if (EventReport!.EventLog != null && EventReport!.EventLog.CloseMatches != null && EventReport!.EventLog.CloseMatches!.Count > 0)
		{
			request.MatchingDetails = new List<MatchingDetails>();
			foreach (CloseMatch current in EventReport!.EventLog!.CloseMatches!)
			{
				request.MatchingDetails!.Add(new MatchingDetails
				{
					CloseMatchDataId = current.CloseMatchID
				});
			}
		}
		recordEventPayload = new NCheckDataServicePayload
		{
			Operation = NCheckOperation.GUARD_RECORD_EVENTLOG,
			Request = request
		};
		eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(recordEventPayload);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnDataServiceResponse(NCheckDataServicePayload obj)
	{
		// Two kinds of reply are handled: a person search and a recording. Each is accepted only
		// if it equals the payload this instance stored for that operation. Anything else returns
		// without changes.
		if (obj.Operation == NCheckOperation.GET_PERSON_BY_EMPCODE && ((object)obj).Equals((object?)searchPersonPayload))
		{
			logger.Info((object)"GET_PERSON_BY_EMPCODE API response received");
			// Success needs both a SUCCESS status and a non-null person. Any other reply, or a
			// reply of a different type, clears the person and both images and shows the not-found
			// message.
			if (obj.Response is NCheckResponse<Person> { StatusCode: NCheckResponseStatus.SUCCESS, ReturnValue: not null } nCheckResponse)
			{
				// Setting Person already loads ProfImage. The thumbnail is then decoded a second
				// time, on its own, for MatchingImage.
				Person = nCheckResponse.ReturnValue;
				Bitmap bitmap = null;
				if (Person != null)
				{
					try
					{
						if (Person!.thumbnail != null)
						{
							using MemoryStream memoryStream = new MemoryStream(Person!.thumbnail);
							using Image image = Image.FromStream(memoryStream);
							bitmap = new Bitmap(image);
						}
					}
					catch (Exception ex)
					{
						logger.Error((object)ex);
					}
					MatchingImage = bitmap;
					// When there is no thumbnail or it cannot be decoded, MatchingImage is null
					// and the text message is shown in its place.
					DataErrorMessage = ((bitmap == null) ? "No image available" : null);
				}
				// An empty string, not null, clears any earlier not-found or recording error.
				ErrorMessage = "";
			}
			else
			{
				Person = null;
				ProfImage = null;
				MatchingImage = null;
				DataErrorMessage = null;
				ErrorMessage = Resource.NoUserFound_Str;
			}
		}
		else
		{
			if (obj.Operation != NCheckOperation.GUARD_RECORD_EVENTLOG || !((object)obj).Equals((object?)recordEventPayload))
			{
				return;
			}
			logger.Info((object)"GUARD_RECORD_EVENTLOG API response received");
			try
			{
				if (obj.Response is NCheckResponse<EventReport> { StatusCode: NCheckResponseStatus.SUCCESS, ReturnValue: not null } nCheckResponse2)
				{
					UpdateResultViewInfoCollection updateResultViewInfoCollection = new UpdateResultViewInfoCollection();
					// A returned event log updates the report directly. Without one, the
					// unidentified view is used, but only when a positive ErrorEventId came back
					// and its type is blacklist, multiple matching or unidentified. In other cases
					// the report is left as it was, but the dialog still closes.
					if (nCheckResponse2.ReturnValue!.EventLog != null)
					{
						reportViewData.UpdateEventReport(nCheckResponse2!.ReturnValue!.EventLog!);
					}
					else if (nCheckResponse2!.ReturnValue!.ErrorEventId.HasValue && nCheckResponse2!.ReturnValue!.ErrorEventId > 0 && (nCheckResponse2!.ReturnValue!.UnidentifiedEventLogView.ErrorEventType is ErrorEventType.BLACKLIST or ErrorEventType.MULTIPLE_MATCHING or ErrorEventType.UNIDENTIFIED))
					{
						reportViewData.UpdateEventReport(nCheckResponse2!.ReturnValue!.UnidentifiedEventLogView, null);
					}
					// Closes the open Material Design dialog and passes a new, empty
					// UpdateResultViewInfoCollection as its result.
					DialogHost.CloseDialogCommand.Execute(updateResultViewInfoCollection, null);
				}
				else
				{
					// A failed recording keeps the dialog open and shows the error message.
					ErrorMessage = Resource.ErrorInRecordingEvent_Str;
				}
			}
			catch (Exception ex2)
			{
				// An exception while applying a successful reply is only logged. The dialog stays
				// open and no error message is set.
				logger.Error((object)ex2);
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static UnidentifiedDataView()
	{
		// The logger is named after the declaring type, found through reflection.
		logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void SearchUser()
	{
		logger.Info((object)"Call to search user");
		// The current Code text is sent as is, with no check for empty input. The payload is kept
		// so the reply can be matched to it.
		searchPersonPayload = new NCheckDataServicePayload
		{
			Operation = NCheckOperation.GET_PERSON_BY_EMPCODE,
			Request = Code
		};
		eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(searchPersonPayload);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	~UnidentifiedDataView()
	{
		// Removes the response subscription made in the constructor. Until this runs, replies keep
		// reaching this instance.
		eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(OnDataServiceResponse);
	}
}
