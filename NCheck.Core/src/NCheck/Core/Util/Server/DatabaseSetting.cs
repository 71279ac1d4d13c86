/*
 * Holds one database connection configuration as bindable properties, so a Prism view can edit it
 * and be notified of each change. Every setter goes through SetProperty, which stores the value
 * and raises PropertyChanged only when it differs from the current one. Equals compares two
 * settings by Name first, then by a different set of fields depending on that name.
 */
using Prism.Mvvm;
using System;
using System.Runtime.CompilerServices;

namespace NCheck.Core.Util.Server
{
    public class DatabaseSetting : BindableBase
    {   
        string _databaseFileName;
        public string DatabaseFileName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _databaseFileName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _databaseFileName, value); }
        }

        string _dbServerName;
        public string DbServerName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _dbServerName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _dbServerName, value); }
        }

        string _dbSchemaName;
        public string DbSchemaName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _dbSchemaName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _dbSchemaName, value); }
        }

        /// <summary>
        /// DbPort is the only non-string field, and the constructor leaves it at 0, so a fresh
        /// instance has port 0 until one is set.
        /// </summary>
        int _dbPort;
        public int DbPort
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _dbPort; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _dbPort, value); }
        }

        string _dbUserName;
        public string DbUserName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _dbUserName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _dbUserName, value); }
        }

        string _dbPassword;
        public string DbPassword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _dbPassword; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _dbPassword, value); }
        }

        string _name;
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _name; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(ref _name, value); }
        }

         /// <summary>
         /// Every string field starts as String.Empty rather than null, so two fresh instances
         /// compare equal under Equals: the same empty Name, not "HSQL", then empty server, schema
         /// and user and port 0 on both sides.
         /// </summary>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public DatabaseSetting()
        {
            _databaseFileName = String.Empty;
            _dbServerName = String.Empty;
            _dbSchemaName = String.Empty;
            _dbUserName = String.Empty;
            _dbPassword = String.Empty;
            _name = String.Empty;
        }

        /// <summary>
        /// Returns false for null. DbPassword never takes part, so two settings that differ only in
        /// password are equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(DatabaseSetting other)
        {
            if (other != null)
            {
                if (Name == other.Name)
                {
                    // When Name is "HSQL", only DatabaseFileName decides equality and server,
                    // schema, port and user are ignored; two "HSQL" settings with the same file
                    // but ports 1 and 2 are equal.
                    if (Name == "HSQL")
                    {
                        if (DatabaseFileName == other.DatabaseFileName)
                            return true;
                    }
                    else
                    {
                        // Every other name compares these four connection fields but not
                        // DatabaseFileName, so differing file names do not matter here.
                        if (DbServerName == other.DbServerName && DbSchemaName == other.DbSchemaName && DbPort == other.DbPort && DbUserName == other.DbUserName)
                            return true;
                    }
                }
            }

            return false;
        }
    }
}
