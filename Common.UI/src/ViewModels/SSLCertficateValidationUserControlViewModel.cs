/*
 * Shows a dialog asking the user whether to accept a server's SSL certificate. Answer checks
 * whether the certificate has expired, builds the view model and shows it through MaterialDesign's
 * DialogHost. The constructor turns the policy error flags and the expiry into one multi-line
 * Error text. Accept closes the dialog with the view model itself as the result, which Answer
 * reads as acceptance, and SeeDetails opens the certificate viewer.
 */
using System;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using Prism.Commands;
using Prism.Mvvm;


namespace Common.UI.ViewModels
{
    public class SSLCertficateValidationUserControlViewModel : BindableBase
    {
        #region Fields

        private static readonly ILogger _logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Kept only so SeeDetails can show the certificate later.
        /// </summary>
        private X509Certificate _certificate;


        #endregion

        #region Constructor

        public SSLCertficateValidationUserControlViewModel(X509Certificate certificate, System.Net.Security.SslPolicyErrors sslPolicyErrors,string title, bool isExpired)
        {
            this._certificate = certificate;
            this.Title = title;
            var _error = new StringBuilder();
            // Each matching flag adds one line, with a newline before it only when the builder
            // already holds text, so there is never a leading or doubled newline. Example: chain
            // errors plus an expired certificate give "REMOTE_CERTIFICATE_CHAIN_ERROR", a newline,
            // then the expiry resource text. SslPolicyErrors.None with isExpired false leaves
            // Error empty.
            if (sslPolicyErrors.HasFlag(System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors))
            {
                _error.Append(_error.Length == 0
                    ? "REMOTE_CERTIFICATE_CHAIN_ERROR"
                    : "\nREMOTE_CERTIFICATE_CHAIN_ERROR");
            }

            if (sslPolicyErrors.HasFlag(System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch))
            {
                _error.Append(_error.Length == 0
                    ? "REMOTE_CERTIFICATE_NAME_MISMATCH"
                    : "\nREMOTE_CERTIFICATE_NAME_MISMATCH");
            }
            if (sslPolicyErrors.HasFlag(System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable))
            {
                _error.Append(_error.Length == 0
                    ? "REMOTE_CERTIFICATE_NOT_AVAILABLE"
                    : "\nREMOTE_CERTIFICATE_NOT_AVAILABLE");
            }

            // Expiry is not one of the SslPolicyErrors flags, so the caller works it out and
            // passes it in.
            if (isExpired)
            {
                _error.Append(_error.Length == 0
                   ? Resource.ServerSSLCertificateExpire_Str
                   : "\n" + Resource.ServerSSLCertificateExpire_Str);
            }

            this.Error = _error.ToString();
            AcceptCommand = new DelegateCommand(Accept);
            SeeDetailsCommand = new DelegateCommand(SeeDetails);
        }

       

        #endregion

        #region Properties

        public ICommand AcceptCommand { get; set; }

        public ICommand SeeDetailsCommand { get; set; }

        private string _error;
        public string Error
        {
            get => _error;
            set => SetProperty(ref _error, value);
        }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private bool _confirmationMessageEnabled;
        public bool ConfirmationMessageEnabled
        {
            get => _confirmationMessageEnabled;
            set => SetProperty(ref _confirmationMessageEnabled, value);
        }

        private bool _acceptEnabled;
        public bool AcceptEnabled
        {
            get => _acceptEnabled;
            set => SetProperty(ref _acceptEnabled, value);
        }

        #endregion

        /// <summary>Puts the server certificate question to the user in the "RootDialog" host and hands back the answer
        /// (NCheckServiceSSLValidationEvent); the host's application shows this view model through its data template.</summary>
        public static async void Answer(NCheckServiceSSLValidationPayload payload, string title)
        {
            try
            {
                // Compare is positive only when the current local time is later than the
                // expiration date parsed from the certificate's date string, so at the exact
                // expiry instant the certificate still counts as valid.
                bool expired = DateTime.Compare(DateTime.Now, Convert.ToDateTime(payload.Certificate.GetExpirationDateString())) > 0;
                var result = await DialogHost.Show(new SSLCertficateValidationUserControlViewModel(payload.Certificate, payload.PolicyErrors, title, expired), "RootDialog");
                // DialogHost.Show returns the parameter the dialog was closed with. Accept passes
                // this view model, so any other way of closing gives a different value and leaves
                // Accepted false.
                payload.Accepted = result is SSLCertficateValidationUserControlViewModel;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                // Set in finally so the waiting side is released even when showing the dialog
                // throws; in that case Accepted is not assigned here.
                payload.AnswerReadyEvent.Set();
            }
        }

        private void SeeDetails()
        {
            // X509Certificate2UI needs an X509Certificate2, so the stored certificate is wrapped
            // in one before the system viewer opens.
            System.Security.Cryptography.X509Certificates.X509Certificate2UI.DisplayCertificate(new System.Security.Cryptography.X509Certificates.X509Certificate2(_certificate));
        }

        private void Accept()
        {
            try
            {
                // Passing this as the command parameter is what makes Answer's type check succeed.
                DialogHost.CloseDialogCommand.Execute(this, null);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
           
        }
    }
}
