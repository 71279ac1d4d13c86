/*
 * Runs the login panel. It takes a user name and the password read from a password box, requires a
 * non-empty name, and publishes a login request on the event aggregator. The reply comes back on
 * the response event, which is subscribed only while the view is navigated to and is delivered on
 * the UI thread. On success, the reply handler writes an admin session payload through
 * InterProcessCommunicationUtil under the common application data folder; on failure it shows an
 * invalid-password message. The password is wiped from both the property and the box after each
 * attempt and when the view is left.
 */
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;

namespace NCheckStandalone.ViewModels
{
    public class LoginStandaloneUserControlViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// One logger for the class, named by its declaring type.
        /// </summary>
        private static readonly ILogger logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IRegionManager _regionManager;
        private INCheckAdminService _ncheckAdminService;
        private IEventAggregator _eventAggregator;
        private Settings _settings;

        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set { SetProperty(ref _userName, value); }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        private string _statusMessage;
        public string StatusMessage
        {
            get { return _statusMessage; }
            set { SetProperty(ref _statusMessage, value); }
        }

        public ICommand LogInCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        public ICommand PasswordChangedCommand { get; set; }
        /// <summary>
        /// Set from the login command parameter before any request is published, so it is null
        /// until the first login click; this is why OnNavigatedFrom checks it before clearing.
        /// </summary>
        private PasswordBox _passwordBox = null;

        /// <summary>
        /// Only the user name is checked, so an empty password passes and is sent with the request.
        /// </summary>
        private bool IsFormValidated()
        {
            if (string.IsNullOrEmpty(this.UserName))
            {
                this.StatusMessage = Resource.UserNameCannotBeEmpty_Str;
                return false;
            }            
            return true;
        }

        /// <summary>
        /// The settings and the admin service come from the global ContainerLocator rather than
        /// from constructor parameters.
        /// </summary>
        public LoginStandaloneUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            IContainerProvider containerProvider = ContainerLocator.Container;
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this._settings = containerProvider.Resolve<INCheckSettings>().Settings;
            this._ncheckAdminService = containerProvider.Resolve<INCheckAdminService>();

            this.LogInCommand = new DelegateCommand<object>(LogInClicked);
            this.CancelCommand = new DelegateCommand(CancelClicked);
            this.PasswordChangedCommand = new DelegateCommand<object>(PasswordChanged);
        }

        /// <summary>
        /// The view passes the PasswordBox itself as the command parameter. A null parameter casts
        /// to null and is skipped, but a parameter of any other type throws InvalidCastException.
        /// </summary>
        private void PasswordChanged(object obj)
        {
            PasswordBox passwordBox = (PasswordBox) obj;
            if (passwordBox != null)
            {
                Password = passwordBox.Password;
            }                      
        }

        /// <summary>
        /// Holds the last published login request, so the handler can pick out its own reply among
        /// others on the shared response event.
        /// </summary>
        private NCheckDataServicePayload serviceTask;
        private void LogInClicked(object data)
        {
            _passwordBox = ((PasswordBox) data);

            bool isValidated = IsFormValidated();
            if (isValidated)
            {
                try
                {
                    Dictionary<String, Object> paramMap = new Dictionary<String, Object>();
                    paramMap.Add("userName", UserName);
                    paramMap.Add("password", Password);

                    // Assigned to the field before Publish so that the reply can be matched
                    // against it.
                    serviceTask = new NCheckDataServicePayload()
                    {
                        ParameterMap = paramMap,
                        Operation = NCheckOperation.STANDALONE_CONTROL_PANEL_LOGIN
                    };
                    _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(serviceTask);
                }
                catch (Exception exc)
                {
                    // On a successful publish the password stays set here and is cleared later in
                    // the reply handler's finally block; this path and the failed-validation path
                    // clear it straight away.
                    Password = "";
                    _passwordBox.Password = "";
                    logger.Error("Log in failed");
                    logger.Error(exc);
                }
            }
            else
            {
                Password = "";
                _passwordBox.Password = "";
            }
        }

        private void serviceTaskResponseHandler(NCheckDataServicePayload response)
        {
            // Replies whose payload does not equal the stored request are ignored.
            if (response.Equals(serviceTask))
            {

                if (response.Operation == NCheckOperation.STANDALONE_CONTROL_PANEL_LOGIN)
                {
                    // If Response is not an NCheckResponse<Boolean>, the cast gives null,
                    // resp.StatusCode then throws, and the catch below shows "Log in failed".
                    NCheckResponse<Boolean> resp = response.Response as NCheckResponse<Boolean>;

                    try
                    {
                        if (resp.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            // The target becomes <CommonApplicationData>\<APPLICATION_NAME>\mmf;
                            // on Windows, for example, that is
                            // C:\ProgramData\<APPLICATION_NAME>\mmf.
                            String folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                            folder = Path.Combine(folder, NCheck.Core.Util.URLUtils.ApplicationConfig.APPLICATION_NAME);
                            folder = Path.Combine(folder, "mmf");
                            // The payload carries a session with EMP_ADMIN as its only role and
                            // current role, and it sets RedirectToApp.
                            InterProcessCommunicationUtil.WriteObjectToMMF(folder, new IPCPayLoad()
                            {
                                Label = "login",
                                Data = new SessionInfo()
                                {
                                    CurrentRole = "EMP_ADMIN",
                                    Roles = new List<string>() { "EMP_ADMIN" }
                                },
                                RedirectToApp = true
                            });
                            
                            StatusMessage = "";
                        }
                        else
                        {
                            StatusMessage = Resource.InvalidPassword_Str;
                        }
                    }
                    catch (Exception exc)
                    {
                        StatusMessage = "Log in failed";
                        logger.Error(exc);
                    }
                    finally
                    {                                           
                        Password = "";
                        _passwordBox.Password = "";
                    }
                }
            }
        }

        /// <summary>
        /// Leaves the login panel by publishing the CONTINUE_ATTENDANCE state; nothing is cleared
        /// here.
        /// </summary>
        private void CancelClicked()
        {
            _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CONTINUE_ATTENDANCE);
        }                

        #region INavigationAware Methods

        /// <summary>
        /// Returning true lets Prism reuse this instance whenever the view is navigated to again.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }
        
        /// <summary>
        /// Unsubscribing here pairs with the Subscribe in OnNavigatedTo, so replies that arrive
        /// after the view is left are not handled.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            Password = "";
            if (_passwordBox != null)
                _passwordBox.Password = "";

            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(serviceTaskResponseHandler);
        }

        /// <summary>
        /// Each visit subscribes once and each exit unsubscribes, so handlers do not pile up as
        /// long as the two calls alternate. The user name is prefilled with the admin resource
        /// string.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(serviceTaskResponseHandler, ThreadOption.UIThread);

            StatusMessage = "";
            Password = "";
            UserName = Resource.Admin_Str;
        }

        #endregion
    }
}
