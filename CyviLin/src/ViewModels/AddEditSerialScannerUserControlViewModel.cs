using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System.Windows.Input;

namespace CyviLin.ViewModels
{
    /// <summary>
    /// ViewModel sluzi za dodavanje/uredjivanje serijskih skenera
    /// </summary>
    public class AddEditSerialScannerUserControlViewModel : BindableBase
    {
        private Settings _settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;

        #region variable

        private PreferencesUserControlViewModel _preferencesVM;
        private SerialScanner _serialScanner;

        #endregion variable

        #region property

        /// <summary>
        /// Serijski skener
        /// </summary>
        public SerialScanner SerialScanner
        {
            get { return _serialScanner; }
            set { SetProperty(ref _serialScanner, value); }
        }

        private string _errorMessage;

        /// <summary>
        /// Opis greske ukoliko postoji
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }

        private string _title;

        /// <summary>
        /// Naslov prozora
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        #endregion property

        #region command

        /// <summary>
        /// Komanda klika na dugme Potvrdi
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Komanda klika na dugme Otkazi
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Komanda ucitavanja
        /// </summary>
        public ICommand LoadedCommand { get; set; }

        #endregion command

        #region constructor

        /// <summary>
        /// Konstruktor za AddEditSerialScannerUserControlViewModel
        /// <param name="preferencesUserControlViewModel">Prosledjuje se referenca ka PreferencesUserControlViewModel klasi
        /// koriscenjem ove reference vrsi se azuriranje tabele SerialScanner</param>
        /// <param name="serialScanner">Prosledjuje se trenutni serijski skener nad ciji se 
        /// vrednostima vrsi azuriranje</param>
        /// <param name="isEdit">Prosledjuje se vrednost za to da li se vrsi editovanje serijskog skenera</param>
        /// </summary>
        public AddEditSerialScannerUserControlViewModel(PreferencesUserControlViewModel preferencesUserControlViewModel, SerialScanner serialScanner, bool isEdit)
        {
            _preferencesVM = preferencesUserControlViewModel;
            SerialScanner = serialScanner;
            Title = isEdit ? Resource.PreferenceEditSerialScanner_Str : Resource.PreferenceAddSerialScanner_Str;
            SaveCommand = new DelegateCommand(SaveClick);
            CancelCommand = new DelegateCommand(CancelClick);
        }

        #endregion constructor

        #region method

        /// <summary>
        /// Metoda pritiska dugmeta za otkazivanje
        /// </summary>
        private void CancelClick()
        {
            _preferencesVM.AddEditSerialScannerUserControlViewModel = null;
        }

        /// <summary>
        /// Metoda pritiska dugmeta za potvrdu 
        /// </summary>
        private void SaveClick()
        {
            if (IsDataValid())
            {
                _preferencesVM.UpdateSerialScanners(SerialScanner);
            }
        }

        /// <summary>
        /// Metoda za validaciju unetih vrednosti
        /// </summary>
        /// <returns>Vraca vrednost true/false 
        ///  true - validna vrednost
        ///  false - nevalidna vrednost
        /// </returns>
        private bool IsDataValid()
        {
            if (string.IsNullOrWhiteSpace(SerialScanner.Name))
            {
                ErrorMessage = Resource.SerialScannerEmptySerialScannerNamesAreNotAllowed_Str;
                return false;
            }

            return true;
        }

        #endregion method
    }
}
