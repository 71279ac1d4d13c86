/*
 * Shows the event reports that the multiface record screen collected, and returns to the start of
 * attendance when the user is done. On navigation in, each report in
 * MultifaceCaptureHelper.EventReportList is wrapped as an EventReportViewData with its user image.
 * On navigation out, both this list and the shared report list are cleared, so each set of reports
 * is shown only once.
 */
using Common.UI;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using NCheck.Core.Model;
using NCheck.Core.Service;
using CyviLin.Domain;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyviLin.ViewModels
{
    public class MutlifaceResultsUserControlViewModel : Prism.Mvvm.BindableBase, INavigationAware
    {
        private IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;  
        private ILicensingService _licensingService;
        private INCheckService _nCheckService;
        private Settings _settings;

        /// <summary>
        /// This bound list is rebuilt from the shared report list on every visit.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<EventReportViewData> _eventReportDataList;
        private ICommand _doneCommand;

      
       
        public MutlifaceResultsUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            IContainerProvider IOC = ContainerLocator.Container;
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this._licensingService = IOC.Resolve<ILicensingService>();
            this._nCheckService = IOC.Resolve<INCheckService>("NCheckRemoteService");
            this.EventReportDataList = new ObservableCollection<EventReportViewData>();
            this.DoneCommand= new DelegateCommand(this.Done);
        }

        /// <summary>
        /// This publishes on NCheckStateChangedEvent, not on the multiface state event, so it
        /// leaves the multiface flow.
        /// </summary>
        private void Done()
        {
            this._eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.START_ATTENDANCE);
        }

        public ObservableCollection<EventReportViewData> EventReportDataList
        {
            get { return _eventReportDataList; }
            set { SetProperty(ref _eventReportDataList, value); }
        }

       

        public ICommand DoneCommand
        {
            get { return _doneCommand; }
            set { _doneCommand = value; }
        }


        #region INavigationAware

        /// <summary>
        /// Defines if a view navigating to this view should be reused
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns>If this view should be reused or not</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // One instance is reused for every navigation to this view.
            return true;
        }

        /// <summary>
        /// Claear when page navigated away
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            this.EventReportDataList.Clear();

            // Clearing the shared list means the next record pass starts a new set of results.
            MultifaceCaptureHelper.EventReportList.Clear();
        }

        /// <summary>
        /// Called when page navigted to
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            MakeList();
        }

        /// <summary>
        /// Reports are appended rather than replaced, which relies on OnNavigatedFrom having
        /// cleared the list, or a return visit would show them twice.
        /// </summary>
        private void MakeList()
        {
            foreach(var report in MultifaceCaptureHelper.EventReportList)
            {
                // The user image is copied onto the view data explicitly, and the event aggregator
                // is handed to each item.
                this.EventReportDataList.Add(new EventReportViewData(report, this._eventAggregator) { UserImage = report.UserImage});
            }
        }

        #endregion

    }
}
