/*
 * Backs a dialog for adding or editing an external program entry: its name, its path, and which of
 * a fixed set of parameter tokens are passed to it. The constructor either wraps a passed-in
 * ExternalExecutable or creates a blank one, then builds a list of checkable parameters from the
 * entry's comma-separated Parameters string. The browse command fills the path. The done command
 * validates, writes the checked parameters back as a comma-separated string of enum names, appends
 * new entries to the settings' default configuration list and closes the dialog host. Two matching
 * lookups translate between display labels and enum names in both directions.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using NCheck.Core.Model;
using NCheck.Core.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using MaterialDesignThemes.Wpf;
using NCheck.Core.Resources;
using System.Collections.Generic;
using System.Windows;
using System.Text;
using Microsoft.Win32;

namespace NCheckStandalone.ViewModels
{
    public class UpdateExternalExecutableUserControlViewModel : BindableBase
    {
        #region Fields

        /// <summary>
        /// Settings object resolved from the container once at construction; it is changed on done
        /// and assigned back to the same service.
        /// </summary>
        private readonly Settings _settings;

        /// <summary>
        /// True when an existing entry was passed to the constructor, false when a blank one was
        /// created; it chooses the title and decides whether the done command appends the entry to
        /// the list.
        /// </summary>
        private bool _isNewExternalExecutable;

        private ExternalExecutable activeExternalExecutable;

        private string title;

        private bool hasError;

        private string errorMessage;

        private string externalExecutablePath;

        private ObservableCollection<KeyValueMapper<string, bool>> executableParameters;

        #endregion Fields

        #region Properties

        public ExternalExecutable ActiveExternalExecutable
        {
            get { return activeExternalExecutable; }
            set { SetProperty(ref activeExternalExecutable, value); }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public bool HasError
        {
            get { return hasError; }
            set { SetProperty(ref hasError, value); }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set { SetProperty(ref errorMessage, value); }
        }

        public string ExternalExecutablePath
        {
            get { return externalExecutablePath; }
            // Setting this also writes through to ActiveExternalExecutable, so that property must
            // be assigned first or this setter throws on null.
            set { SetProperty(ref externalExecutablePath, value); ActiveExternalExecutable.ExecutablePath = value; }
        }

        /// <summary>
        /// Collection of supported parameters which can be sent to external programs as parameters.
        /// </summary>
        public ObservableCollection<KeyValueMapper<string, bool>> ExecutableParameters
        {
            get { return executableParameters; }
            set { SetProperty(ref executableParameters, value); }
        }

        public ICommand UpdateExternalExecutableCommand { get; set; }

        public ICommand FileBrowseCommand { get; set; }

        public ICommand ParamterSelectionChangedCommand { get; set; }

        #endregion

        #region Constructor

        public UpdateExternalExecutableUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator,
            ExternalExecutable activeExternalExecutable)
        {
            _settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            ExecutableParameters = new ObservableCollection<KeyValueMapper<string, bool>>();
            _isNewExternalExecutable = true;

            // For an existing entry the path property is assigned only after
            // ActiveExternalExecutable, because its setter writes to that object; for a new entry
            // the path stays null until browsed, which CheckForEmptyValues rejects.
            if (activeExternalExecutable is not null)
            {
                ActiveExternalExecutable = activeExternalExecutable;
                ExternalExecutablePath = ActiveExternalExecutable.ExecutablePath;
            }
            else
            {
                _isNewExternalExecutable = false;
                ActiveExternalExecutable = new ExternalExecutable();
            }

            // Runs after ActiveExternalExecutable is set, because it reads that object's
            // Parameters to decide which rows start checked.
            SetParameters();
            Title = _isNewExternalExecutable ? Resource.EDITEXTERNALEXECUTABLE_Str : Resource.ADDEXTERNALEXECUTABLE_Str;
            UpdateExternalExecutableCommand = new DelegateCommand(OnDoneCommand);
            FileBrowseCommand = new DelegateCommand(OnFileBrowseCommand);
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Adds one row per enum member that has a display label, in enum declaration order, each
        /// checked if the member's name appears in the stored list. For stored "EVENT,USER_NAME",
        /// the EVENT and USER NAME rows start true and all others false.
        /// </summary>
        private void SetParameters()
        {
            var parameters = GetOptionalArgs();
            foreach (ExternalExecutableParameter val in Enum.GetValues(typeof(ExternalExecutableParameter)))
            {
                var paramName = this.GetParameterDisplayName(val);
                if (!string.IsNullOrEmpty(paramName))
                    ExecutableParameters.Add(new KeyValueMapper<string, bool>
                    {
                        Key = paramName,
                        Value = this.IsParamAdded(parameters, val)
                    });
            }
        }

        private bool IsParamAdded(List<string> parameters, ExternalExecutableParameter paramType)
        {
            var paramAdded = false;
            if (parameters != null)
            {
                // Compares against the enum name (USER_NAME), not the display label, with an exact
                // case-sensitive match, so a stored token with surrounding spaces does not match.
                paramAdded = parameters.Any(x => x == paramType.ToString());
            }

            return paramAdded;
        }

        /// <summary>
        /// Maps enum members to labels with spaces; any member not listed returns an empty string
        /// and is left out of the list. Must stay in step with GetParameterValue, which reverses
        /// it.
        /// </summary>
        private string GetParameterDisplayName(ExternalExecutableParameter param)
        {
            var paramName = string.Empty;
            if (param == ExternalExecutableParameter.EVENT)
                paramName = "EVENT";
            else if (param == ExternalExecutableParameter.LOCATION)
                paramName = "LOCATION";
            else if (param == ExternalExecutableParameter.SEQUENCE_ID)
                paramName = "SEQUENCE ID";
            else if (param == ExternalExecutableParameter.SHIFT_CODE)
                paramName = "SHIFT CODE";
            else if (param == ExternalExecutableParameter.TIMESTAMP)
                paramName = "TIME STAMP";
            else if (param == ExternalExecutableParameter.USER_NAME)
                paramName = "USER NAME";
            else if (param == ExternalExecutableParameter.USER_REF)
                paramName = "USER REF";
            else if (param == ExternalExecutableParameter.USER_STATUS)
                paramName = "USER STATUS";
            else if (param == ExternalExecutableParameter.ADDRESS)
                paramName = "ADDRESS";
            else if (param == ExternalExecutableParameter.PERIPHERAL_CODE)
                paramName = "PERIPHERAL CODE";

            return paramName;
        }

        /// <summary>
        /// Splits the stored Parameters on commas; returns null rather than an empty list when
        /// Parameters is null or empty, which IsParamAdded treats as nothing checked.
        /// </summary>
        public List<string> GetOptionalArgs()
        {
            if (!string.IsNullOrEmpty(ActiveExternalExecutable.Parameters))
            {
                var optionalArgs = ActiveExternalExecutable.Parameters.Split(',').ToList();
                if (optionalArgs.Count > 0)
                {
                    return optionalArgs;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks the name first, then the path, and reports only the first failure; on success it
        /// clears ErrorMessage.
        /// </summary>
        private bool CheckForEmptyValues()
        {
            if (string.IsNullOrEmpty(ActiveExternalExecutable.Name))
            {
                ErrorMessage = Resource.NameCannotBeEmpty_Str;
                return false;
            }
            else if (string.IsNullOrEmpty(ExternalExecutablePath))
            {
                ErrorMessage = Resource.ExecutablePathCannotBeEmpty_Str;
                return false;
            }

            ErrorMessage = "";
            return true;
        }

        private void OnDoneCommand()
        {
            try
            {
                if (CheckForEmptyValues())
                {
                    AddParameters();
                    // Only newly created entries are appended; an edited entry is updated through
                    // the passed-in object and is not added again.
                    if (!_isNewExternalExecutable)
                    {
                        _settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.ExternalExecutableList.Add(ActiveExternalExecutable);
                    }

                    // Writes the settings object back to the service; the dialog closes only after
                    // validation and this assignment succeed.
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settings;
                    DialogHost.CloseDialogCommand.Execute(null, null);
                }
            }
            catch (Exception ex)
            {
                // Any exception during saving is shown as the error message and the dialog stays
                // open.
                ErrorMessage = ex.Message;

            }
        }
        
        /// <summary>
        /// Joins the labels of checked rows, converted to enum names, with commas and no spaces;
        /// checked EVENT and SEQUENCE ID give "EVENT,SEQUENCE_ID". With none checked, Parameters
        /// becomes an empty string, which GetOptionalArgs later reads as null.
        /// </summary>
        private void AddParameters()
        {
            var parameters = new StringBuilder();

            var parametersToBeAdded = ExecutableParameters.Where(x => x.Value).ToArray();
            for(int i=0; i < parametersToBeAdded.Length; i++)
            {
                parameters.Append(GetParameterValue(parametersToBeAdded[i].Key));
                if (i != parametersToBeAdded.Length - 1)
                    parameters.Append(",");
            }

            ActiveExternalExecutable.Parameters = parameters.ToString();
        }

        /// <summary>
        /// Inverse of GetParameterDisplayName; an unknown label yields an empty string, which would
        /// be written as an empty token.
        /// </summary>
        private string GetParameterValue(string paramName)
        {
            var paramValue = string.Empty;
            if (paramName == "EVENT")
                paramValue = ExternalExecutableParameter.EVENT.ToString();
            else if (paramName == "LOCATION")
                paramValue = ExternalExecutableParameter.LOCATION.ToString();
            else if (paramName == "SEQUENCE ID")
                paramValue = ExternalExecutableParameter.SEQUENCE_ID.ToString();
            else if (paramName == "SHIFT CODE")
                paramValue = ExternalExecutableParameter.SHIFT_CODE.ToString();
            else if (paramName == "TIME STAMP")
                paramValue = ExternalExecutableParameter.TIMESTAMP.ToString();
            else if (paramName == "USER NAME")
                paramValue = ExternalExecutableParameter.USER_NAME.ToString();
            else if (paramName == "USER REF")
                paramValue = ExternalExecutableParameter.USER_REF.ToString();
            else if (paramName == "USER STATUS")
                paramValue = ExternalExecutableParameter.USER_STATUS.ToString();
            else if (paramName == "ADDRESS")
                paramValue = ExternalExecutableParameter.ADDRESS.ToString();
            else if (paramName == "PERIPHERAL CODE")
                paramValue = ExternalExecutableParameter.PERIPHERAL_CODE.ToString();

            return paramValue;
        }

        private void OnFileBrowseCommand()
        {
            // The filter limits selection to .exe and .bat files.
            var ofd = new OpenFileDialog()
            {
                Filter = ".exe, .bat" + "|*.exe;" + "*.bat;"
            };
            // ShowDialog returns a nullable bool and GetValueOrDefault treats null as cancelled.
            // The path is set through the property so the entry's ExecutablePath updates too.
            if (ofd.ShowDialog().GetValueOrDefault())
            {
                if (!string.IsNullOrEmpty(ofd.FileName))
                {
                    ExternalExecutablePath = ofd.FileName;
                }
            }
        }
        #endregion Methods
    }
}
