/*
 * Decides whether a server certificate is accepted, remembering in the shared settings the hash of
 * the last certificate seen and whether the user agreed to accept it despite errors or expiry.
 * Questions go to the UI through NCheckServiceSSLValidationEvent, and the answer comes back on the
 * payload.
 */
using NCheck.Core.Service;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Threading;


namespace Common.UI.utils
{
    public class SSLUIUtils
    {
        /// <summary>
        /// Returns true for a certificate with no policy errors that has not expired. Otherwise,
        /// unless acceptance is already recorded for this certificate, it publishes the validation
        /// event and blocks the calling thread until a subscriber fills Accepted and sets
        /// AnswerReadyEvent; WaitOne has no timeout.
        /// </summary>
        public static bool SSLCeriticateCallback(X509Certificate certificate, SslPolicyErrors sslPolicyErrors)
        {

            NCheck.Core.Model.Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            // Only one hash is kept, so a certificate with a different hash resets
            // ExpiredCertificateAccepted and an earlier answer never carries over to it.
            if (string.IsNullOrEmpty(settings.CertHashString) || settings.CertHashString != certificate.GetCertHashString())
            {
                settings.ExpiredCertificateAccepted = false;
                settings.CertHashString = certificate.GetCertHashString();
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;
            }

            

            // Compares local time with the parsed expiration string, so a certificate with no
            // policy errors but a past expiry still goes to the question below.
            bool expired = DateTime.Compare(DateTime.Now, Convert.ToDateTime(certificate.GetExpirationDateString()))>0;
            
            if (sslPolicyErrors == SslPolicyErrors.None && expired == false)
            {
                return true;
            }

            //Handle expired ssl
            if (!settings.ExpiredCertificateAccepted)
            {
                var _eventAggregator = ContainerLocator.Container.Resolve<IEventAggregator>();
                var payload = new NCheckServiceSSLValidationPayload()
                {
                    Certificate = certificate,
                    PolicyErrors = sslPolicyErrors,
                    AnswerReadyEvent = new AutoResetEvent(false)
                };

                _eventAggregator
                    .GetEvent<NCheckServiceSSLValidationEvent>()
                    .Publish(payload);

                payload.AnswerReadyEvent.WaitOne();

                if(payload.Accepted)
                {
                    settings.ExpiredCertificateAccepted = true;
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;
                    return true;
                }

                
            }

            // Returns false when the user declined, and true without asking when acceptance was
            // already recorded for this hash.
            return settings.ExpiredCertificateAccepted;
        }

        
    }
}
