/*
 * Wraps the native LocalMatcher library for activation, license handling and template matching,
 * and adds helpers that build the on-disk paths for license and service files. Every path helper
 * roots under the machine-wide CommonApplicationData folder, except the enterprise folder, which
 * sits beside the entry executable. ActivateSerial hides the native call's caller-allocated
 * buffers behind out strings. GetTrialTime reads a remote plain-text status page line by line and
 * turns the entry for one component into a small status code.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

namespace Licensing.Util
{
    // Native Code
    public static class LicenseUtil
    {
        #region Native methods

        /// <summary>
        /// Every import below uses the Cdecl convention and Unicode marshaling, so string arguments
        /// reach the native side as UTF-16 and the caller clears the stack.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int SetTrial();

        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern void SetProxy(string proxy, int port);

        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern void SetUserLimit(int limit);

        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int AddLicense(string szLicense);
        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int GetInfoLicenseType(string szLicense);

        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int GetInfoLicenseSequenceId(string szSerialLicense);

        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int GetObtainedLicenseInfoSequenceId(string appName);

        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int GetSurveillanceCameraCount(string szLicense);

        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern bool IsActivated(string szComponent);

        /// <summary>
        /// Kept private because the native side writes into caller-owned buffers whose capacities
        /// are passed in idBuffLen and licBuffLen; the public ActivateSerial overload below
        /// allocates those buffers and returns plain strings.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern void ActivateSerial(string szSerial, System.Text.StringBuilder id, int idBuffLen,
            System.Text.StringBuilder lic, int licBuffLen);

        /// <summary>
        /// The optional parameters default to null, which the marshaler passes as null string
        /// pointers, so a call with only appName leaves component, server and port unset.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int ObtainLicense(string appName, string component = null, string server = null,
            string port = null);


        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int AddTemplate(int id, uint templateSize, byte[] nTemplate);

        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int RemoveTemplate(int id);

        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern void RemoveAllTemplates();

        /// <summary>
        /// The caller allocates the int[,] result matrix, and it is marshaled as one contiguous
        /// row-major block, so native memory holds its contents row after row.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int IdentifySingle(uint templateSize, byte[] template, int far, int[,] pMatrix,
            int rows);

        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int GetMatchingTemplateIdsWithScore(uint templateSize, byte[] template, int far,
            int[,] pMatrix, int rows);

        [System.Runtime.InteropServices.DllImport("LocalMatcher.dll", CallingConvention =
            System.Runtime.InteropServices.CallingConvention.Cdecl,
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int GetMatchingScore(uint firstTemplateSize, byte[] firstTemplate,
            uint secondTemplateSize, byte[] secondTemplate);

        #endregion

        /// <summary>
        /// Returns CommonApplicationData\appName\License; LicenseConfig builds the same path for
        /// config.xml, so both files share one folder.
        /// </summary>
        public static string GetLicenseFolder(string appName)
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                appName, "License");
        }

        /// <summary>
        /// A null, empty or whitespace product gives license.lic, otherwise the product name plus
        /// .lic; for example, product "Face" yields ...\License\Face.lic.
        /// </summary>
        public static string GetLicenseFilePath(string appName, string product = null)
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                appName, "License", string.IsNullOrWhiteSpace(product) ? "license.lic" : string.Format("{0}.lic", product));
        }

        /// <summary>
        /// Resolves a Licenses folder next to the entry assembly's file, so the result depends on
        /// where the running executable is installed rather than on any appName.
        /// </summary>
        public static string GetEnterpriseLicenseFilePath()
        {
            return Path.Combine(
                Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Licenses");
        }

        /// <summary>
        /// Joined with literal backslashes instead of Path.Combine, giving
        /// CommonApplicationData\appName\BiometricService\NServer.conf, a path suited to
        /// NServerConfigFileReader.
        /// </summary>
        public static string GetNserverFilePath(string appName)
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + appName + "\\BiometricService\\NServer.conf";
        }

        public static void ActivateSerial(string szSerial, out string szId, out string szLic)
        {
            // Both buffers hold 16,384 characters (1024 * 16), and the same number is passed as
            // each length so the native call knows how far it may write.
            System.Text.StringBuilder idStr = new System.Text.StringBuilder(1024 * 16);
            System.Text.StringBuilder licStr = new System.Text.StringBuilder(1024 * 16);

            ActivateSerial(szSerial, idStr, 1024 * 16, licStr, 1024 * 16);

            // ToString turns what the native call wrote into the managed strings returned through
            // the out parameters.
            szId = idStr.ToString();
            szLic = licStr.ToString();
        }

        /// <summary>
        /// Returns -1 when the request fails, when no line starts with component, or when any
        /// exception occurs, including a null component making StartsWith throw; once a matching
        /// line is found, remainingTime holds its raw text after the colon.
        /// </summary>
        public static int GetTrialTime(out string remainingTime, string component)
        {
            //-1 - failed, 0 - expired, 1 - less than a day, 2 - days left
            int retVal = -1;
            remainingTime = string.Empty;
            try
            {
                // The response is read synchronously, and no timeout is set here; the first line
                // that begins with component decides the result, because every branch inside
                // breaks the loop.
                using (WebResponse response = WebRequest
                    .Create("http://pserver.neurotechnology.com/cgi-bin/comb.cgi")
                    .GetResponse())
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream());

                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        if (line.StartsWith(component))
                        {
                            // Only the text between the first and second colon is kept and
                            // trimmed, so the line "Name: less than a day" gives "less than a
                            // day".
                            string time = line.Split(':')[1].Trim();

                            remainingTime = time;
                            // This test runs before the expired and numeric tests: an exact,
                            // case-insensitive "less than a day" gives 1.
                            if (time.Equals("less than a day", StringComparison.InvariantCultureIgnoreCase))
                            {
                                retVal = 1;
                                break;
                            }

                            // "expired" anywhere in the text, in any case, gives 0.
                            if (time.IndexOf("expired", StringComparison.InvariantCultureIgnoreCase) >= 0)
                            {
                                retVal = 0;
                                break;
                            }

                            // Otherwise the second space-separated word is parsed; if it is an
                            // integer, such as 5 in "in 5 days", the count is discarded and 2 is
                            // returned, while a one-word value throws here and is caught, giving
                            // -1.
                            if (!int.TryParse(time.Split(' ')[1].Trim(), out retVal))
                            {
                                break;
                            }
                            else
                            {
                                retVal = 2;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }
    }
}
