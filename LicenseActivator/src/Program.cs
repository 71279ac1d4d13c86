/*
 * Installs a license from the command line. The first argument names the request kind, and the
 * remaining arguments are rejoined with single spaces into either a source file path or a serial
 * text. Each branch writes into a License folder under the common application data directory and
 * replaces any existing file there. The exit code is the integer value of the result flag.
 */
using NCheck.Core.Model;
using NCheck.Core.Util.URLUtils;
using System;
using System.IO;

namespace LicenseActivator
{
    class Program
    {
        static int Main(string[] args)
        {
            // Starts as Error, so an exception or an unhandled request kind returns a failure
            // code.
            LicenseExecutionResultFlag __result = LicenseExecutionResultFlag.Error;
            try
            {
                // Needs the request kind plus at least one value argument.
                if (args != null && args.Length > 1)
                {
                    string _licenseFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    _licenseFolderPath = Path.Combine(_licenseFolderPath, ApplicationConfig.APPLICATION_NAME);
                    _licenseFolderPath = Path.Combine(_licenseFolderPath, "License");

                    if (!Directory.Exists(_licenseFolderPath))
                    {
                        Directory.CreateDirectory(_licenseFolderPath);
                    }

                    LicenseActivationRequestFlag _requestFlag = LicenseActivationRequestFlag.Unknown;
                    Enum.TryParse(args[0], out _requestFlag);

                    switch (_requestFlag)
                    {
                        case LicenseActivationRequestFlag.LicenseFile:
                            string _ntlPaths = string.Empty;
                            for (int i = 1; i < args.Length; i++)
                            {
                                // A path with spaces arrives split across arguments; "C:\My" and
                                // "a.ntl" rejoin to "C:\My a.ntl".
                                _ntlPaths += string.Format(format: i > 1 ? " {0}" : "{0}", arg0: args[i]);
                            }

                            // The copy keeps the source's file name.
                            string _destNTLFile = Path.Combine(_licenseFolderPath, Path.GetFileName(_ntlPaths));

                            // File.Copy without the overwrite flag throws if the destination
                            // exists, so the old file is deleted first.
                            if (File.Exists(_destNTLFile))
                            {
                                File.Delete(_destNTLFile);
                            }

                            File.Copy(sourceFileName: _ntlPaths, destFileName: _destNTLFile);

                            __result = LicenseExecutionResultFlag.Success;
                            break;
                        case LicenseActivationRequestFlag.SerialNumber:
                            string _serialProjectId = string.Empty;
                            for (int i = 1; i < args.Length; i++)
                            {
                                // Arguments "AB12" and "P7" become "AB12 P7" with no trailing
                                // space.
                                _serialProjectId += string.Format(format: i < args.Length - 1 ? "{0} " : "{0}", arg0: args[i]);
                            }
                            string _destLicenseFile = Path.Combine(_licenseFolderPath, "NTLicense.lic");

                            // AppendAllText would add to old content, so deleting first leaves
                            // only the new text.
                            if (File.Exists(_destLicenseFile))
                            {
                                File.Delete(_destLicenseFile);
                            }

                            File.AppendAllText(path: _destLicenseFile, contents: _serialProjectId);

                            __result = LicenseExecutionResultFlag.Success;
                            break;
                    }
                }
            }
            catch (UnauthorizedAccessException) { }
            catch (IOException) { }
            catch (Exception) { }
            // Every exception is swallowed, so failures show up only as this exit code.
            return (int)__result;
        }
    }
}
