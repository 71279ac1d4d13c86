/*
 * Holds mail connection settings as bindable properties whose setters raise PropertyChanged
 * through Prism's SetProperty only when the value actually changes. Equals decides whether two
 * instances describe the same mail account.
 */
using System;
using System.Runtime.CompilerServices;
using NCheck.Core.Util.Server;
using Prism.Mvvm;

namespace NCheck.Core.Util.Server
{
    public class EmailSettings : BindableBase
    {
        string _mailHost;
        public string MailHost {
          [  MethodImpl(MethodImplOptions.NoInlining)]
            get { return _mailHost; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _mailHost, value); }
        }

        int _sendPort;
        public int SendPort
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _sendPort; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _sendPort, value); }
        }

        bool _ssl2;
        public bool Ssl2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _ssl2; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _ssl2, value); }
        }

        string _mailUserName;
        public string MailUserName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _mailUserName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _mailUserName, value); }
        }

        string _mailPassword;
        public string MailPassword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _mailPassword; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _mailPassword, value); }
        }

        /// <summary>
        /// Strings start empty, SendPort starts at 587 and Ssl2 is left false, so two new instances
        /// are equal under Equals.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EmailSettings()
        {
            _mailHost = String.Empty;
            _sendPort = 587;
            _mailUserName = String.Empty;
            _mailPassword = String.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(EmailSettings other)
        {
            // Null gives false; MailHost, SendPort, Ssl2 and MailUserName must all match, while
            // MailPassword is never compared, so changing only the password keeps two instances
            // equal.
            if (other != null && MailHost == other.MailHost && SendPort == other.SendPort && Ssl2 == other.Ssl2 && MailUserName == other.MailUserName)
            {
                return true;
            }
            return false;
        }
    }
}
