/*
 * A WPF view model for building, loading and signing license files, and for creating the RSA key
 * pair that signs them. The window binds to its properties, and each button runs one of the
 * commands wired up in the constructor. Saving checks the user-defined parameter and component
 * names against a reserved list, asks for the signing key's password, then passes the license
 * fields and the name/value pairs to NCheckSerialFile.CreateLicense. Loading reads the same fields
 * back through NCheckSerialFile. Key generation writes a public .cer and a password-protected
 * .pfx, and that .pfx is the file later chosen as the signing key.
 */
using Licensing.Service;
using Microsoft.Win32;
using NCheckSerialGen.Views;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Input;

namespace NCheckSerialGen.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        private string _title = "NCheck Serial Generator";
        private string _keyFilePath;
        private string _customerName;
        private string _licenseText;
        private bool _isSerial;
        /// <summary>
        /// Starts at 100, the same value Clear restores.
        /// </summary>
        private int _userLimit = 100;
        private ObservableCollection<Parameter> _additionalParameters = new ObservableCollection<Parameter>();
        private Parameter _selectedParameter;
        private Component _selectedComponent;
        private string _newComponentName;
        private ObservableCollection<Component> _additionalComponents = new ObservableCollection<Component>();
        /// <summary>
        /// Names a user may not give to an extra parameter or component. List.Contains compares
        /// strings exactly and case-sensitively, so "Customer" is rejected but "customer" passes.
        /// The "Expiry=" entry matches only a name that includes the equals sign.
        /// </summary>
        private static string[] RESERVERD_PARAMETER_NAMES = new string[] { "SerialLicense", "SequenceNumber", "InternetLicense", "UserLimit", "Customer", "Expiry=", "Signature", "License", "Component", "ComponentLicense" };

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string KeyFilePath
        {
            get => _keyFilePath; set => SetProperty(ref _keyFilePath, value);
        }

        public string CustomerName
        {
            get => _customerName; set => SetProperty(ref _customerName, value);
        }

        public string LicenseText
        {
            get => _licenseText; set => SetProperty(ref _licenseText, value);
        }

        public bool IsSerial
        {
            get => _isSerial; set => SetProperty(ref _isSerial, value);
        }

        public int UserLimit
        {
            get => _userLimit; set => SetProperty(ref _userLimit, value);
        }

        public ObservableCollection<Parameter> AdditionalParameters
        {
            get => _additionalParameters;
            set => SetProperty(ref _additionalParameters, value);
        }

        public Parameter SelectedParameter
        {
            get => _selectedParameter;
            set => SetProperty(ref _selectedParameter, value);
        }

        public Component SelectedComponent
        {
            get => _selectedComponent;
            set => SetProperty(ref _selectedComponent, value);
        }

        public ObservableCollection<Component> AdditionalComponents
        {
            get => _additionalComponents;
            set => SetProperty(ref _additionalComponents, value);
        }

        public string NewComponentName
        {
            get => _newComponentName;
            set => SetProperty(ref _newComponentName, value);
        }

        #region Select key file command

        public ICommand KeyFileCommand { get; set; }

        /// <summary>
        /// Every command is a parameterless DelegateCommand, so none of them is disabled by a
        /// CanExecute check; each method does its own validation.
        /// </summary>
        public MainWindowViewModel()
        {
            KeyFileCommand = new DelegateCommand(SelectKeyFile);
            GenerateCommand = new DelegateCommand(GenerateSelfSignedSigningKey);
            SaveCommand = new DelegateCommand(SaveSerialFile);
            AddCommand = new DelegateCommand(AddParameter);
            DeleteCommand = new DelegateCommand(DeleteParameter);
            AddComponentCommand = new DelegateCommand(AddComponent);
            DeleteComponentCommand = new DelegateCommand(DeleteComponent);
            LoadCommand = new DelegateCommand(LoadSerialFile);
            ClearCommand = new DelegateCommand(Clear);
        }

        /// <summary>
        /// Only records the chosen path. The file is not opened or checked here; the password is
        /// asked for and the key is used only when a license is saved.
        /// </summary>
        private void SelectKeyFile()
        {
            try
            {
                var ofd = new OpenFileDialog();
                ofd.Filter = "PFX File(*.pfx)|*.pfx|All files (*.*)|*.*";
                ofd.Multiselect = false;

                if (ofd.ShowDialog() == true)
                {
                    KeyFilePath = ofd.FileName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "NCheck Serial generation");
            }
        }

        #endregion Select key file command

        #region Generate command

        public ICommand GenerateCommand { get; set; }

        #endregion Generate command

        #region Save command

        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// The reserved-name check runs first and covers every row, including rows with blank names
        /// or values that would be skipped later. Any match stops the save before a dialog is shown
        /// or a file is written.
        /// </summary>
        private void SaveSerialFile()
        {
            #region Check reserved words

            var rn = new List<string>(RESERVERD_PARAMETER_NAMES);

            if (_additionalParameters != null)
            {
                foreach (var ap in _additionalParameters)
                {
                    if (rn.Contains(ap.Name))
                    {
                        MessageBox.Show("Some of used parameter names are reserved for internal use.", "Error");

                        return;
                    }
                }
            }

            if (_additionalComponents != null)
            {
                foreach (var ap in _additionalComponents)
                {
                    if (rn.Contains(ap.Name))
                    {
                        MessageBox.Show("Some of used comonent names given are reserved for internal use", "Error");

                        return;
                    }
                }
            }

            #endregion Check reserved words

            // The order is key path, then password, then target file. Cancelling any step returns
            // without writing anything, and exceptions from the dialogs or from CreateLicense end
            // up in the message box below.
            try
            {
                #region Check signing key file and password

                if (string.IsNullOrWhiteSpace(_keyFilePath))
                {
                    MessageBox.Show("Empty signing key path. Please select signing key file", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                    return;
                }

                PasswordDialog pd = new PasswordDialog();
                pd.Owner = System.Windows.Application.Current.MainWindow;

                // A cancelled password dialog ends the save without a message.
                if (pd.ShowDialog() == false)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(pd.Password))
                {
                    MessageBox.Show("Key file password is invalid.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                    return;
                }

                #endregion Check signing key file and password

                var sfd = new SaveFileDialog();
                sfd.Filter = "NCheck License Files(*.ncs)|*.ncs|All files (*.*)|*.*";

                if (sfd.ShowDialog() == true)
                {
                    List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

                    // Rows with a blank name or blank value are dropped silently. For example,
                    // rows ("Region","EU") and ("Tier","") produce one pair. A component is kept
                    // only when both its name and its text are filled, so a component just added
                    // by AddComponent, whose text is empty, is not written until text is entered.
                    foreach (var ap in AdditionalParameters)
                    {
                        if (!string.IsNullOrWhiteSpace(ap.Name) && !string.IsNullOrWhiteSpace(ap.Value))
                        {
                            parameters.Add(new KeyValuePair<string, string>(ap.Name, ap.Value));
                        }
                    }

                    List<KeyValuePair<string, string>> components = new List<KeyValuePair<string, string>>();

                    foreach (var ap in AdditionalComponents)
                    {
                        if (!string.IsNullOrWhiteSpace(ap.Name) && !string.IsNullOrWhiteSpace(ap.Text))
                        {
                            components.Add(new KeyValuePair<string, string>(ap.Name, ap.Text));
                        }
                    }

                    // The license text goes into one of two argument positions depending on
                    // IsSerial, and the other gets null. LoadSerialFile mirrors this by reading
                    // GetLicenseSerial or GetLicense.
                    NCheckSerialFile.CreateLicense(sfd.FileName, _customerName, _isSerial ? _licenseText : null,
                        _isSerial ? null : _licenseText, null, _userLimit, parameters, _keyFilePath, pd.Password, components);

                    MessageBox.Show($"NCheck Serial is created at {sfd.FileName}", "NCheck Serial generation");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "NCheck Serial generation");
            }
        }

        #endregion Save command

        #region Load command

        public ICommand LoadCommand { get; set; }

        /// <summary>
        /// Replaces customer, user limit, license text and both collections with what the file
        /// holds. KeyFilePath is left unchanged, so a loaded file can be re-signed with the key
        /// already selected.
        /// </summary>
        private void LoadSerialFile()
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = "NCheck License Files(*.ncs)|*.ncs|All files (*.*)|*.*";

                if (ofd.ShowDialog() == true)
                {
                    NCheckSerialFile nCheckFile = new NCheckSerialFile(ofd.FileName, true);

                    CustomerName = nCheckFile.GetCustomer();
                    UserLimit = nCheckFile.GetUserLimit();
                    // IsSerial must be set before the next line, because that line reads _isSerial
                    // to choose which text to show. A file whose serial is blank or whitespace is
                    // treated as a non-serial license.
                    IsSerial = !string.IsNullOrWhiteSpace(nCheckFile.GetLicenseSerial());
                    LicenseText = _isSerial ? nCheckFile.GetLicenseSerial() : nCheckFile.GetLicense();

                    ObservableCollection<Parameter> parameters = new ObservableCollection<Parameter>();
                    List<KeyValuePair<string, string>> parms = nCheckFile.GetParameters();

                    // A null list from the file leaves the view with an empty collection, never
                    // null.
                    if (parms != null)
                    {
                        foreach (var ap in parms)
                        {
                            parameters.Add(new Parameter { Name = ap.Key, Value = ap.Value });
                        }
                    }

                    // New collections are assigned instead of the old ones being cleared, and the
                    // setter raises PropertyChanged so the grids rebind to the new instances.
                    AdditionalParameters = parameters;

                    ObservableCollection<Component> components = new ObservableCollection<Component>();
                    List<KeyValuePair<string, string>> comps = nCheckFile.GetComponents();

                    if (comps != null)
                    {
                        foreach (var ap in comps)
                        {
                            components.Add(new Component { Name = ap.Key, Text = ap.Value });
                        }
                    }

                    AdditionalComponents = components;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "NCheck Serial generation");
            }
        }

        #endregion Load command

        #region Clear

        public ICommand ClearCommand { get; set; }

        /// <summary>
        /// Resets the license fields to the same defaults the fields start with, but keeps the
        /// selected key file path.
        /// </summary>
        private void Clear()
        {
            CustomerName = string.Empty;
            UserLimit = 100;
            IsSerial = false;
            LicenseText = string.Empty;
            AdditionalParameters = new ObservableCollection<Parameter>();
            AdditionalComponents = new ObservableCollection<Component>();
        }

        #endregion Clear

        #region Add command

        public ICommand AddCommand { get; set; }

        private void AddParameter()
        {
            // BeginInvoke queues the change on the UI dispatcher, so the row is added and selected
            // after the command returns rather than during it.
            Application.Current.Dispatcher.BeginInvoke((Action)delegate
            {
                Parameter p = new Parameter { Name = string.Empty, Value = string.Empty };
                AdditionalParameters.Add(p);
                SelectedParameter = p;
            });
        }

        #endregion Add command

        #region Delete command

        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// _selectedParameter is read when the queued delegate runs, not when the button is
        /// pressed. If nothing is selected, nothing is removed.
        /// </summary>
        private void DeleteParameter()
        {
            Application.Current.Dispatcher.BeginInvoke((Action)delegate
            {
                if (_selectedParameter != null)
                {
                    AdditionalParameters.Remove(_selectedParameter);
                }
            });
        }

        #endregion Delete command

        #region Add component

        public ICommand AddComponentCommand { get; set; }

        private void AddComponent()
        {
            // Only the blank check happens here. Duplicate names and reserved names are accepted
            // at this point, and reserved names are rejected only at save time.
            if (string.IsNullOrWhiteSpace(NewComponentName))
            {
                MessageBox.Show("Empty component name is not allowed.");
                return;
            }

            Application.Current.Dispatcher.BeginInvoke((Action)delegate
            {
                // NewComponentName is read again inside the queued delegate and is not cleared
                // afterwards, so pressing Add twice adds two components with the same name.
                Component c = new Component { Name = NewComponentName };
                c.Text = string.Empty;
                AdditionalComponents.Add(c);
                SelectedComponent = c;
            });
        }

        #endregion Add component

        #region Delete component

        public ICommand DeleteComponentCommand { get; set; }

        private void DeleteComponent()
        {
            Application.Current.Dispatcher.BeginInvoke((Action)delegate
            {
                if (_selectedComponent != null)
                {
                    AdditionalComponents.Remove(_selectedComponent);
                }
            });
        }

        #endregion Delete component

        #region Generate self signed key

        /// <summary>
        /// Builds a 2048-bit RSA certificate signed with SHA-256 and PKCS#1 v1.5 padding, then asks
        /// for two files in turn: first the public certificate, then the password-protected private
        /// key. The using block disposes the RSA object and the finally block disposes the
        /// certificate, including on the early returns.
        /// </summary>
        private void GenerateSelfSignedSigningKey()
        {
            using (RSA rsa = RSA.Create(2048))
            {
                var req = new CertificateRequest("CN=NCheck Serial Signing Key", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                // Marks the certificate as a certificate authority with no path-length limit, and
                // marks this extension as critical.
                req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));

                // The start is backdated by 10 days and the end is set 100 years ahead, both from
                // the current UTC time.
                var cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-10), DateTimeOffset.UtcNow.AddYears(100));

                try
                {
                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.Filter = "Public key certificate(*.cer)|*.cer|All files (*.*)|*.*";

                    if (sfd.ShowDialog() == true)
                    {
                        // The .cer holds only the public certificate. It is written before the
                        // .pfx dialog appears, so cancelling later leaves a .cer with no matching
                        // saved private key.
                        File.WriteAllBytes(sfd.FileName, cert.Export(X509ContentType.Cert));

                        sfd = new SaveFileDialog();
                        sfd.Filter = "Private key certificate(*.pfx)|*.pfx|All files (*.*)|*.*";

                        if (sfd.ShowDialog() == true)
                        {
                            PasswordDialog pd = new PasswordDialog();
                            pd.Owner = System.Windows.Application.Current.MainWindow;

                            if (pd.ShowDialog() == false)
                            {
                                return;
                            }

                            // A blank or whitespace password is refused, which matches the rule
                            // SaveSerialFile applies when it later asks for this key's password.
                            if (string.IsNullOrWhiteSpace(pd.Password))
                            {
                                MessageBox.Show("Key file password is invalid.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                                return;
                            }

                            // The .pfx holds the certificate together with its private key,
                            // encrypted with the password just entered.
                            File.WriteAllBytes(sfd.FileName, cert.Export(X509ContentType.Pfx, pd.Password));

                            MessageBox.Show("Key pair generated.", "Key generation", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Key generation");
                }
                finally
                {
                    cert?.Dispose();
                }
            }
        }

        #endregion Generate self signed key
    }
}
