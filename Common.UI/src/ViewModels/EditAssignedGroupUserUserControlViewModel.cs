/*
 * Backs a dialog that moves a group person onto one chosen face in the list of identified faces.
 * The constructor copies MultifaceCaptureHelper.IdentifiedPersonList into a bindable collection,
 * and the view sets ActivePerson and runs ApplyAssignedPersonCommand. Applying clears that person
 * from the entry already holding it, sets it on the active entry, resets the score, writes the
 * list back to the helper and closes the dialog.
 */
using System.Collections.ObjectModel;
using Common.UI.Domain;
using Common.UI.Views;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Common.UI.ViewModels
{
    public class EditAssignedGroupUserUserControlViewModel:BindableBase
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly Settings _settings;
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The person being reassigned; its Person is read for PersonID without a null check, so a
        /// missing Person throws inside the try and is only logged.
        /// </summary>
        private readonly GroupPerson _groupPerson;

        private ObservableCollection<IdentifiedPersonView> _identifiedGroupPersonList;
        public ObservableCollection<IdentifiedPersonView> IdentifiedGroupPersonList
        {
            get { return _identifiedGroupPersonList; }
            set { SetProperty(ref _identifiedGroupPersonList, value); }
        }

        public ICommand ApplyAssignedPersonCommand { get; set; }
        private IdentifiedPersonView _activePerson;
        public IdentifiedPersonView ActivePerson
        {
            get { return _activePerson; }
            set { SetProperty(ref _activePerson, value);}
        }

        public EditAssignedGroupUserUserControlViewModel(IRegionManager regionManager,
            IEventAggregator eventAggregator,GroupPerson groupPerson)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            _groupPerson = groupPerson;
            // The collection is new, but its entries are the helper's own objects, so changing an
            // entry's Person changes the helper's items at once.
            IdentifiedGroupPersonList = new ObservableCollection<IdentifiedPersonView>(MultifaceCaptureHelper.IdentifiedPersonList);
            ApplyAssignedPersonCommand=new DelegateCommand(ApplyAssignedPerson);
        }

        private void ApplyAssignedPerson()
        {
            try
            {
                // With nothing selected, nothing changes and the dialog stays open.
                if (ActivePerson == null)
                {
                    return;
                }

                // Only the first entry with a matching PersonID is cleared; if that entry is
                // ActivePerson itself, the next steps set the person back on it.
                var person = IdentifiedGroupPersonList.Where(x => x.Person != null
                                                                  && x.Person.PersonID == _groupPerson.Person.PersonID)
                    .FirstOrDefault();
                if (person != null)
                {
                    person.Person = null;
                }
                ActivePerson.Person = _groupPerson.Person;
                _groupPerson.Score = 0;
                // Writes the edited list back to the helper as a new List before the dialog
                // closes.
                MultifaceCaptureHelper.IdentifiedPersonList = IdentifiedGroupPersonList.ToList();
                MaterialDesignThemes.Wpf.DialogHost.CloseDialogCommand.Execute(null, null);
            }
            catch (Exception e)
            {
                // On any exception, the error is logged and the dialog is not closed.
                Log.Error(e);
            }
        }
    }
}
