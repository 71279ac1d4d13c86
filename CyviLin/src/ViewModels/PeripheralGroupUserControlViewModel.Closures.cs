/*
 * Holds the small state objects that the view model's lambdas and dialog callbacks run against.
 * Each one bundles the owning view model, a control or peripheral, and event data as public
 * fields, and those fields must be filled before its methods are invoked. Registration classes
 * forward a RegisterEventData and a control to the owner's RegisterEvent, and callers can use
 * their MatchesId or MatchesDecodedId predicates to pick a peripheral first. Filter classes
 * compare peripheral codes against updated lists to find controls that are gone, or pick devices
 * by connection state. The bypass path chains BypassRegistration, BypassDialogHandler and the
 * dialog, which all share one RegisterEventData whose Bypass text the dialog may fill.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using MaterialDesignThemes.Wpf;
using NCheck;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase;
using NCheckStandalone;
using CyviLin.Domain;
using CyviLin.Views;
using Newtonsoft.Json;
using Common.UI.Domain;
using Common.UI;
using Common.UI.ViewModels;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
namespace CyviLin.ViewModels
{
  public partial class PeripheralGroupUserControlViewModel : BindableBase
  {
    private sealed partial class bk
    {
      /// <summary>
      /// ExternalExecutableRunner and the closing handler read py, response and viewModel later, so
      /// these must be set before the dialog closes or the runner starts.
      /// </summary>
      public PeripheralGroupUserControlViewModel py;
      public NCheckResponse<EventReport> response;
      public object viewModel;

      /// <summary>
      /// However the dialog closes, the stored viewModel is passed to PeripheralSelectionDismissed
      /// with a null second argument, and the event args are ignored.
      /// </summary>
      internal void OnDialogClosing(object sender, DialogClosingEventArgs evtArgs)
      {
        py.PeripheralSelectionDismissed(viewModel, null);
      }
    }

    private sealed class ExternalExecutableRunner
    {
      public RegisterEventData param;
      public bk dialogContext;

      internal void Run()
      {
        // Takes the event result, the group's mode and the executable list from the shared bk
        // instance, so both param and dialogContext must be set before Run.
        ExternalExecutableUtil.RunExternalExecutables(
          dialogContext.response.ReturnValue,
          dialogContext.py.PeripheralGroupInfo.PeripheralConfiguration.Mode,
          param.RegisterEventIdData,
          dialogContext.py._settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.ExternalExecutableList,
          dialogContext.py._clientInfo);
      }
    }

    private sealed class BypassRegistration
    {
      public PeripheralGroupUserControlViewModel owner;
      public RegisterEventData registerEventInfo;
      public PeripheralBase ctrl;

      /// <summary>
      /// Because this is async void, callers cannot await it or observe its exceptions; the catch
      /// below logs them and still settles the control.
      /// </summary>
      internal async void Run()
      {
        // IsAwaitingForInput lets only one request in at a time. A second request while the bypass
        // dialog is open is settled at once with SetResult(true, true) instead of opening another
        // dialog.
        if (owner.IsAwaitingForInput)
        {
          ctrl.SetResult(true, true);
          return;
        }
        owner.IsAwaitingForInput = true;
        try
        {
          // The comment dialog is shown only when no existing result in the group carries Bypass
          // text. Example: if one result already has Bypass set, Any returns true, the dialog is
          // skipped and registerEventInfo.Bypass is used as it stands.
          if (!owner.PeripheralGroupInfo.Results.Any(r => !string.IsNullOrEmpty(r.Bypass)))
          {
            BypassDialogHandler handler = new BypassDialogHandler();
            handler.parent = this;
            handler.view = new LocationRestrictionByPassMessageUserControl
            {
              DataContext = new LocationRestrictionByPassMessageUserControlViewModel()
            };
            await DialogHost.Show(handler.view, "RootDialog", new DialogClosingEventHandler(handler.OnDialogClosing));
          }
          // Bypass is checked after the dialog because the closing handler may have just written
          // the user's comment into it. An empty or discarded comment leaves it empty, and the
          // control is settled without registering.
          if (!string.IsNullOrEmpty(registerEventInfo.Bypass))
          {
            // RegisterEvent runs on a thread-pool thread rather than the caller's thread, while
            // Run awaits it.
            await Task.Run(() => Register());
          }
          else
          {
            ctrl.SetResult(true, true);
          }
        }
        catch (Exception ex)
        {
          logger.Error(ex);
          ctrl.SetResult(true, true);
        }
        finally
        {
          // This is cleared in finally so that a failed dialog or registration does not leave
          // later requests short-circuited by the guard.
          owner.IsAwaitingForInput = false;
        }
      }

      internal void Register()
      {
        owner.RegisterEvent(registerEventInfo, ctrl);
      }
    }

    private sealed class BypassDialogHandler
    {
      public LocationRestrictionByPassMessageUserControl view;
      public BypassRegistration parent;

      /// <summary>
      /// view.DataContext is the view model assigned when BypassRegistration.Run created the
      /// dialog, so the cast matches.
      /// </summary>
      internal void OnDialogClosing(object obj, DialogClosingEventArgs arg)
      {
        string comment = (view.DataContext as LocationRestrictionByPassMessageUserControlViewModel).Comment;
        // Both conditions must hold: a non-empty comment, and a closing parameter of the dialog's
        // view model type. Any other close leaves Bypass unchanged.
        if (!string.IsNullOrEmpty(comment) && arg.Parameter is LocationRestrictionByPassMessageUserControlViewModel)
        {
          parent.registerEventInfo.Bypass = comment;
        }
      }
    }

    private sealed class ControlRegistration
    {
      public PeripheralGroupUserControlViewModel owner;
      public RegisterEventData registerEventInfo;
      public PeripheralBase ctrl;

      internal void Register()
      {
        owner.RegisterEvent(registerEventInfo, ctrl);
      }
    }

    private sealed class CameraRegistration
    {
      public PeripheralGroupUserControlViewModel owner;
      public ReusableCameraUserControlViewModel ctrl;
      public string id;
      public RegisterEventData registerEventInfo;

      /// <summary>
      /// Compares the raw PeripheralCode with id. The password, iris and finger classes compare the
      /// Base64-decoded code instead.
      /// </summary>
      internal bool MatchesId(Peripheral y)
      {
        return y.PeripheralCode == id;
      }

      internal void Register()
      {
        owner.RegisterEvent(registerEventInfo, ctrl);
      }
    }

    private sealed class CameraEventRegistration
    {
      public PeripheralGroupUserControlViewModel owner;
      public ReusableCameraUserControlViewModel ctrl;
      public RegisterEventData registerEventInfo;

      internal void Register()
      {
        owner.RegisterEvent(registerEventInfo, ctrl);
      }
    }

    private sealed class ExternalPeripheralContext
    {
      public PeripheralGroupUserControlViewModel owner;
      public ReusableExternalPeripheralUserControlViewModel ctr;

      /// <summary>
      /// Serves as a predicate over peripherals and defers to the owner's connection check.
      /// </summary>
      internal bool IsConnected(Peripheral x)
      {
        return owner.IsPeripheralConnected(x);
      }
    }

    /// <summary>
    /// Owner and control come through context, so one ExternalPeripheralContext can back several
    /// registrations.
    /// </summary>
    private sealed class ExternalPeripheralRegistration
    {
      public string id;
      public RegisterEventData registerEventInfo;
      public ExternalPeripheralContext context;

      internal bool MatchesId(Peripheral y)
      {
        return y.PeripheralCode == id;
      }

      internal void Register()
      {
        context.owner.RegisterEvent(registerEventInfo, context.ctr);
      }
    }

    private sealed class PasswordRegistration
    {
      public PeripheralGroupUserControlViewModel owner;
      public ReusablePasswordUserControlViewModel ctr;
      public string id;
      public RegisterEventData registerEventInfo;

      /// <summary>
      /// PeripheralCode is Base64 text, decoded as UTF-8 before the comparison. A code that is not
      /// valid Base64 makes Convert.FromBase64String throw a FormatException.
      /// </summary>
      internal bool MatchesDecodedId(Peripheral y)
      {
        return Encoding.UTF8.GetString(Convert.FromBase64String(y.PeripheralCode)) == id;
      }

      internal void Register()
      {
        owner.RegisterEvent(registerEventInfo, ctr);
      }
    }

    private sealed class KeyboardContext
    {
      public KeyboardInputWrapper wrapper;
      public PeripheralGroupUserControlViewModel owner;
      public ReusableKeyboardUserControlViewModel ctr;

      /// <summary>
      /// wrapper must be set before use; the match uses the code of the wrapped peripheral.
      /// </summary>
      internal bool MatchesWrapper(Peripheral y)
      {
        return y.PeripheralCode == wrapper.Peripheral.PeripheralCode;
      }
    }

    private sealed class KeyboardRegistration
    {
      public RegisterEventData registerEventInfo;
      public KeyboardContext context;

      internal void Register()
      {
        context.owner.RegisterEvent(registerEventInfo, context.ctr);
      }
    }

    private sealed class IrisContext
    {
      public PeripheralGroupUserControlViewModel owner;
      public ReusableIrisUserControlViewModel ctr;

      /// <summary>
      /// True only for IRIS peripherals that the owner reports as not connected; any other
      /// peripheral type gives false.
      /// </summary>
      internal bool IsDisconnectedIris(Peripheral x)
      {
        return x.PeripheralType == PeripheralType.IRIS && !owner.IsPeripheralConnected(x);
      }
    }

    private sealed class IrisRegistration
    {
      public string id;
      public RegisterEventData registerEventInfo;
      public IrisContext context;

      /// <summary>
      /// Decodes the same way as PasswordRegistration, so a malformed code throws here too.
      /// </summary>
      internal bool MatchesDecodedId(Peripheral y)
      {
        return Encoding.UTF8.GetString(Convert.FromBase64String(y.PeripheralCode)) == id;
      }

      internal void Register()
      {
        context.owner.RegisterEvent(registerEventInfo, context.ctr);
      }
    }

    private sealed class FingerRegistration
    {
      public PeripheralGroupUserControlViewModel owner;
      public ReusableFingerUserControlViewModel ctr;
      public string id;
      public RegisterEventData registerEventInfo;

      internal bool MatchesDecodedId(Peripheral y)
      {
        return Encoding.UTF8.GetString(Convert.FromBase64String(y.PeripheralCode)) == id;
      }

      internal void Register()
      {
        owner.RegisterEvent(registerEventInfo, ctr);
      }
    }

    private sealed class PasswordUpdateFilter
    {
      public List<Peripheral> updatedPasswordsForGroup;

      /// <summary>
      /// True when the control's peripheral no longer appears in the updated list. Example: with
      /// controls for codes A and B and an updated list holding only B, this gives true for A and
      /// false for B.
      /// </summary>
      internal bool IsRemoved(ReusablePasswordUserControlViewModel x)
      {
        return !updatedPasswordsForGroup.Any(y => y.PeripheralCode == x.Peripheral.PeripheralCode);
      }
    }

    private sealed class IrisUpdateFilter
    {
      public PeripheralGroupUserControlViewModel owner;
      public List<Peripheral> updatedIrisesForGroup;

      /// <summary>
      /// Selects IRIS peripherals that are currently connected, the inverse of
      /// IrisContext.IsDisconnectedIris.
      /// </summary>
      internal bool IsConnectedIris(Peripheral x)
      {
        return x.PeripheralType == PeripheralType.IRIS && owner.IsPeripheralConnected(x);
      }

      internal bool IsRemoved(ReusableIrisUserControlViewModel x)
      {
        return !updatedIrisesForGroup.Any(y => y.PeripheralCode == x.Peripheral.PeripheralCode);
      }
    }

    private sealed class ExternalUpdateFilter
    {
      public PeripheralGroupUserControlViewModel owner;
      public List<Peripheral> updatedExternalsForGroup;

      /// <summary>
      /// The peripheral type is not checked here; only the connection state is tested.
      /// </summary>
      internal bool IsDisconnected(Peripheral x)
      {
        return !owner.IsPeripheralConnected(x);
      }

      internal bool IsRemoved(ReusableExternalPeripheralUserControlViewModel x)
      {
        return !updatedExternalsForGroup.Any(y => y.PeripheralCode == x.Peripheral.PeripheralCode);
      }
    }

    private sealed class FingerUpdateFilter
    {
      public List<Peripheral> updatedFpsForGroup;

      internal bool IsRemoved(ReusableFingerUserControlViewModel x)
      {
        return !updatedFpsForGroup.Any(y => y.PeripheralCode == x.Peripheral.PeripheralCode);
      }
    }

    private sealed class PeripheralMatch
    {
      public Peripheral p;

      internal bool MatchesCode(Peripheral x)
      {
        return x.PeripheralCode == p.PeripheralCode;
      }

      internal bool MatchesExistingCode(Peripheral x)
      {
        return x.PeripheralCode == p.PeripheralCode;
      }
    }

    private sealed class CaptureDeviceMatch
    {
      public Peripheral p;

      /// <summary>
      /// Compares the device's HardwareId with the raw PeripheralCode, whereas IrisDeviceMatch
      /// decodes the code first.
      /// </summary>
      internal bool MatchesHardwareId(ExternalCaptureDeviceWrapper x)
      {
        return x.HardwareId == p.PeripheralCode;
      }
    }

    private sealed class IrisControlMatch
    {
      public Peripheral x;

      internal bool MatchesControl(ReusableIrisUserControlViewModel y)
      {
        return y.Peripheral.PeripheralCode == x.PeripheralCode;
      }
    }

    private sealed class IrisDeviceMatch
    {
      public Peripheral addedIris;

      /// <summary>
      /// The stored code is Base64-decoded as UTF-8 text before it is compared with the device's
      /// HardwareId, so a malformed code throws a FormatException.
      /// </summary>
      internal bool MatchesDevice(ICaptureDevice x)
      {
        return x.HardwareId == Encoding.UTF8.GetString(Convert.FromBase64String(addedIris.PeripheralCode));
      }
    }

    private sealed class ExternalControlMatch
    {
      public Peripheral x;

      internal bool MatchesControl(ReusableExternalPeripheralUserControlViewModel y)
      {
        return y.Peripheral.PeripheralCode == x.PeripheralCode;
      }
    }

    private sealed partial class cn
    {
      public Peripheral addedExternal;
    }
  }
}
