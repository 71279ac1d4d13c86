/*
 * Backs a dialog that either creates a person or edits one passed in. The constructor picks the
 * mode, decodes any stored thumbnail into UserImage and subscribes to data-service responses on
 * the UI thread. AddPersonClick publishes a save request and keeps that payload.
 * NCheckDataServiceResponse acts only on the response that matches it: it closes the dialog on
 * success and otherwise sets HasError and ErrorMessage from the status code. UnLoadedCommand must
 * run when the view unloads so that the subscription is removed.
 */
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Input;

namespace NCheckStandalone.ViewModels
{
    public class UserUserControlViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// The logger is keyed to the declaring type, found through reflection when the class is
        /// first used.
        /// </summary>
        private static readonly NCheck.Core.LoggerUtil.ILogger _logger = NCheck.Core.LoggerUtil.LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// True only when the constructor received an existing person; AddPersonClick reads it to
        /// choose the Update or the Create operation.
        /// </summary>
        private bool _isUpdate = false;
        private IEventAggregator _eventAggregator;
        private Person _activePerson;
        private string _title;
        private bool _hasError;
        private string _errorMessage;
        /// <summary>
        /// Holds the most recently published request so that responses to other requests on the
        /// shared event can be told apart and ignored.
        /// </summary>
        private Common.UI.EventAggregators.NCheckDataServicePayload _personUpdatePayload;
        private Bitmap _userImage;
        public Person ActivePerson
        {
            get { return _activePerson; }
            set { SetProperty(ref _activePerson, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public bool HasError
        {
            get { return _hasError; }
            set { SetProperty(ref _hasError, value); }
        }
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }

        public Bitmap UserImage
        {
            get { return _userImage; }
            set 
            { 
                SetProperty(ref _userImage, value);
    
            }
        }
        /// <summary>
        /// ImageConverter turns the bitmap into an encoded byte array, the same form the
        /// constructor reads back with Image.FromStream. It relies on ActivePerson being non-null,
        /// which the constructor guarantees.
        /// </summary>
        private void SaveImageInPerson(Bitmap c)
        {
            ImageConverter converter = new ImageConverter();
            ActivePerson.thumbnail = (byte[])converter.ConvertTo(c, typeof(byte[]));
        }

        public ICommand BrowseProfilePictureCommand { get; set; }
        public ICommand AddPersonCommand { get; set; }
        public ICommand UnLoadedCommand { get; set; }


        /// <summary>
        /// A null activePerson means add mode; a non-null one is edited in place, so changes bound
        /// to it reach the caller's object.
        /// </summary>
        public UserUserControlViewModel(Prism.Regions.IRegionManager regionManager, Prism.Events.IEventAggregator eventAggregator, Person activePerson = null)
        {
            _eventAggregator = eventAggregator;
            ActivePerson = activePerson;
            Title = ActivePerson == null ? Resource.ADDUSER_Str : Resource.EDITUSER_Str;
            // If the stored thumbnail cannot be decoded, the error is only logged, UserImage stays
            // null and the dialog still opens.
            try
            {
                if (ActivePerson != null && ActivePerson.thumbnail != null)
                {
                    using (MemoryStream ms = new MemoryStream(ActivePerson.thumbnail))
                    {
                        // new Bitmap(Image) copies the decoded image, so the result does not
                        // depend on the stream that the using block closes.
                        using (Image decoded = Image.FromStream(ms))
                        {
                            UserImage = new Bitmap(decoded);
                        }
                    }
                }
            }
            catch (Exception ex) { _logger.Error(ex); }

            _isUpdate = true;
            if (ActivePerson == null)
            {
                _isUpdate = false;
                ActivePerson = new Person();
            }

            BrowseProfilePictureCommand = new DelegateCommand(BrowseClick);
            AddPersonCommand = new DelegateCommand(AddPersonClick);
            UnLoadedCommand = new DelegateCommand(UnLoadedClick);
            // ThreadOption.UIThread delivers responses on the UI thread, where the handler can set
            // bound properties and close the dialog.
            _eventAggregator.GetEvent<Common.UI.EventAggregators.NCheckDataServiceResponseEvent>().Subscribe(NCheckDataServiceResponse, ThreadOption.UIThread);

        }

        /// <summary>
        /// Removes the response handler, so that once the view unloads this instance no longer
        /// reacts to service responses.
        /// </summary>
        private void UnLoadedClick()
        {
            _eventAggregator.GetEvent<Common.UI.EventAggregators.NCheckDataServiceResponseEvent>().Unsubscribe(NCheckDataServiceResponse);
        }
        private void NCheckDataServiceResponse(Common.UI.EventAggregators.NCheckDataServicePayload payload)
        {
            try
            {
                // Only the response to this dialog's own last request is handled; responses to
                // other publishers pass through untouched.
                if (payload.Equals(_personUpdatePayload))
                {

                    if (payload.Operation == Common.UI.EventAggregators.NCheckOperation.EDIT_USER || payload.Operation == Common.UI.EventAggregators.NCheckOperation.ADD_USER)
                    {
                        // If Response is of another type, the as-cast yields null and the next
                        // line throws, which the outer catch logs.
                        NCheck.Core.Model.NCheckResponse<NCheck.Core.Model.Person> response = payload.Response as NCheck.Core.Model.NCheckResponse<Person>;
                        if (response.StatusCode == NCheck.Core.Model.NCheckResponseStatus.SUCCESS)
                        {
                            // On success the hosting DialogHost is closed, with the saved person
                            // returned by the service as the dialog result.
                            MaterialDesignThemes.Wpf.DialogHost.CloseDialogCommand.Execute(response.ReturnValue, null);
                        }
                        else if (response.StatusCode == NCheck.Core.Model.NCheckResponseStatus.FIRST_NAME_EMPTY)
                        {
                            HasError = true;
                            ErrorMessage = Resource.FirstNameIsEmpty_Str;
                            _logger.Error(response.StatusDescription);
                        }
                        else if(response.StatusCode == NCheck.Core.Model.NCheckResponseStatus.LAST_NAME_EMPTY)
                        {
                            HasError = true;
                            ErrorMessage = Resource.LastNameIsEmpty_Str;
                            _logger.Error(response.StatusDescription);
                        }
                        else if (response.StatusCode == NCheck.Core.Model.NCheckResponseStatus.EMAIL_ALREADY_TAKEN)
                        {
                            HasError = true;
                            ErrorMessage = Resource.EMailAlreadyAssigned_Str;
                            _logger.Error(response.StatusDescription);
                        }
                        else if (response.StatusCode == NCheck.Core.Model.NCheckResponseStatus.INVALID_EMPCODE)
                        {
                            HasError = true;
                            _logger.Error(response.StatusDescription);

                            // The same status leads to two messages: an empty employee code gets
                            // the message that empty codes are not allowed, and a non-empty one
                            // gets the message that the code is already assigned.
                            if (string.IsNullOrEmpty(ActivePerson.EmployeeCode))
                            {
                                ErrorMessage = Resource.EmptyEmployeeCodesAreNotAllowed_Str;
                            }
                            else
                            {
                                ErrorMessage = Resource.EmployeeCodeAlreadyAssigned_Str;
                            }


                        }
                        else if (response.StatusCode == NCheck.Core.Model.NCheckResponseStatus.USER_COUNT_EXCEED_PLAN_LIMIT)
                        {
                            HasError = true;
                            _logger.Error(response.StatusDescription);
                            ErrorMessage = Resource.NumberOfPersonsInDatabaseExceededTheLicenseLimit_Str;
                        }
                        else
                        {
                            HasError = true;
                            ErrorMessage = Resource.ErrorOccurredWhileUpdatingUser_Str;
                            _logger.Error(response.StatusDescription);
                        }

                    }
                }
            }
            catch (Exception ex) { _logger.Error(ex); }
        }

        private void AddPersonClick()
        {
            try
            {
                // Earlier errors are cleared first, so a message from a previous attempt does not
                // stay visible while the new request is pending.
                HasError = false;
                ErrorMessage = string.Empty;
                // The payload is stored before it is published, so the handler can match the
                // response against it. Request is the live ActivePerson object, not a copy.
                _personUpdatePayload = new Common.UI.EventAggregators.NCheckDataServicePayload()
                {
                    Operation = _isUpdate ? Common.UI.EventAggregators.NCheckOperation.EDIT_USER : Common.UI.EventAggregators.NCheckOperation.ADD_USER,
                    Request = ActivePerson
                };
                _eventAggregator.GetEvent<Common.UI.EventAggregators.NCheckDataServiceRequestEvent>().Publish(_personUpdatePayload);
            }
            catch (Exception ex) { _logger.Error(ex); }
        }

        private void BrowseClick()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = ".jpg, .png, .gif, .bmp)|*.jpg;*.png;*.gif;*.bmp";
            var result = dlg.ShowDialog();
         

            // ShowDialog returns bool?, so a cancelled or closed dialog gives false or null and
            // leaves the current picture unchanged.
            if (result == true)
            {
                if (!string.IsNullOrEmpty(dlg.FileName))
                {
                    // The chosen file is loaded and then converted to thumbnail bytes inside the
                    // using block, while the bitmap is still open.
                    using (Bitmap b = new Bitmap(dlg.FileName))
                    {
                        this.UserImage = new Bitmap(b);
                        SaveImageInPerson(b);
                    }
                }
            }
        }

        #region INavigationAware
        public void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {


        }
        /// <summary>
        /// Returning true makes region navigation reuse this instance; the other two navigation
        /// hooks do nothing.
        /// </summary>
        public bool IsNavigationTarget(Prism.Regions.NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(Prism.Regions.NavigationContext navigationContext)
        {


        }
        #endregion


    }
}
