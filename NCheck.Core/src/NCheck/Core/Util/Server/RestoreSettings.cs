/*
 * Keeps a backup file name and its password as bindable properties, raising PropertyChanged
 * through SetProperty when either changes.
 */
using System;
using System.Runtime.CompilerServices;
using NCheck.Core.Util.Server;
using Prism.Mvvm;

namespace NCheck.Core.Util.Server
{
    public class RestoreSettings : BindableBase
    {
        string _backupFileName;
        public string BackupFileName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _backupFileName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _backupFileName, value); }
        }
        string _backupFilePassword;
        public string BackupFilePassword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _backupFilePassword; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _backupFilePassword, value); }
        }

       
        /// <summary>
        /// Both fields start as String.Empty, so a fresh instance compares equal to another fresh
        /// one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RestoreSettings()
        {
            _backupFileName = String.Empty;
            _backupFilePassword = String.Empty;
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(RestoreSettings other)
        {
            // Only BackupFileName is compared: the same file name with a different
            // BackupFilePassword still returns true, and null returns false.
            if (other != null && BackupFileName == other.BackupFileName)
            {
                return true;
            }
            return false;
        }
    }
}
