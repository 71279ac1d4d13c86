/*
 * Holds server-side settings for a keystore, an SSL key alias, a port and a QuickBook client id
 * and secret, each a bindable property whose setter raises PropertyChanged through SetProperty
 * only when the value changes. Equals treats two instances as the same server by keystore file,
 * key alias and port alone.
 */
using System;
using System.Runtime.CompilerServices;
using NCheck.Core.Util.Server;
using Prism.Mvvm;

namespace NCheck.Core.Util.Server
{
    public class ServerSettings : BindableBase
    {
        string _keystoreFile;
        public string KeystoreFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _keystoreFile; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _keystoreFile, value); }
        }
        string _keystorePassword;
        public string KeystorePassword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _keystorePassword; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _keystorePassword, value); }
        }
        string _quickBookSecret;
        public string QuickBookSecret
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _quickBookSecret; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _quickBookSecret, value); }
        }
        string _quickbookClientId;
        public string QuickbookClientId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _quickbookClientId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _quickbookClientId, value); }
        }

        string _sslKeyAlias;
        public string SSLKeyAlias
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _sslKeyAlias; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _sslKeyAlias, value); }
        }
        int _port;
        public int Port
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _port; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _port, value); }
        }

        /// <summary>
        /// Every string starts as String.Empty and Port as 8443, so a new instance has a non-zero
        /// default port and no null strings for Equals to compare.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerSettings()
        {
            _keystoreFile = String.Empty;
            _keystorePassword = String.Empty;
            _quickBookSecret = String.Empty;
            _quickbookClientId = String.Empty;
            _sslKeyAlias = String.Empty;
            _port = 8443;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(ServerSettings other)
        {
            // Null gives false. KeystorePassword, QuickBookSecret and QuickbookClientId are not
            // compared, so two instances with equal KeystoreFile, SSLKeyAlias and Port but
            // different secrets are still equal, while changing Port on one from 8443 to 9443
            // makes them unequal.
            if (other != null && KeystoreFile == other.KeystoreFile && SSLKeyAlias == other.SSLKeyAlias && Port == other.Port)
            {
                return true;
            }
            return false;
        }
    }
}
