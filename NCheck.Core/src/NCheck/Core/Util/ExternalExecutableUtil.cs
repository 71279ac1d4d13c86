/*
 * Runs an external target named by a path string. If the string parses as an absolute http or
 * https URI, a web request is sent with the arguments added as a query string; otherwise it is
 * treated as an executable path, optionally quoted with arguments after it, which is launched and
 * waited for. Web failures are logged and swallowed, and a missing executable is skipped without a
 * message. Helpers split a quoted path from its arguments and quote values for the Windows command
 * line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using NCheck.Core.LoggerUtil;
using System;
using System.Net;

namespace NCheck.Core.Util
{
    public class ExternalExecutableUtil
    {
        #region Private variables
        static readonly ILogger _logger = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion


        #region static methods

        public static void ExecuteExternalExecutable(string path, List<KeyValuePair<string, string>> args)
        {
            if (IsValidUri(path))
            {
                CallExternalWebAPI(path, args);
            }
            else
            {
                CallExternalExe(path, args);
            }
        }
        private static void CallExternalWebAPI(string path, List<KeyValuePair<string, string>> args)
        {
            string formattedArgs = string.Empty;

            foreach (var item in args)
            {
                if (!string.IsNullOrEmpty(item.Value))
                {
                    // Keys go in as given and both branches yield "key=value", so an empty value
                    // gives "key=".
                    formattedArgs += $"{'&'}{item.Key}={item.Value}";
                }
                else
                {
                    formattedArgs += $"{'&'}{item.Key}={string.Empty}";

                }
            }

            // Drops the leading '&' the loop adds, so "&a=1&b=2" becomes "a=1&b=2".
            if (!string.IsNullOrEmpty(formattedArgs) && formattedArgs.StartsWith("&"))
            {
                formattedArgs = formattedArgs.Remove(0, 1);
            }

            string formattedURL = path.Split(new string[] { "?&" }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();

            // An existing query gets '&', otherwise '?' starts one; with no args the URL ends in
            // that bare separator.
            if (formattedURL.Contains("?"))
            {
                formattedURL = formattedURL + $"{'&'}{ formattedArgs }";
            }
            else
            {
                formattedURL = formattedURL + $"{'?'}{ formattedArgs }";
            }
            try
            {
                // EscapeUriString runs on the joined URL and leaves reserved characters such as
                // '&' and '=' unescaped, so they keep their separator meaning.
                formattedURL = Uri.EscapeUriString(formattedURL);
                WebRequest webRequest = WebRequest.Create(formattedURL);
                // The response is only opened and disposed; GetResponse throws on transport errors
                // and, for HTTP requests, on error status codes, which lands in the catch below.
                using (WebResponse wr = webRequest.GetResponse())
                {
                    _logger.Info("Web API called");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Calling web api {formattedURL} failed");
                _logger.Error(ex);
            }
        }

        private static void CallExternalExe(string path, List<KeyValuePair<string, string>> args)
        {
            var formattedInputArray = GetFormattedPathAndArguments(path);

            // Returns without logging when the file is absent.
            if (!File.Exists(formattedInputArray.Key))
            {
                return;
            }
            string formattedArgs = string.Empty;
            foreach (var item in formattedInputArray.Value)
            {
                // Arguments parsed from the path come first, then the caller's values by position;
                // keys are not passed.
                formattedArgs += $"{QuoteArgument(item)}{" "}";
            }

            foreach (var item in args)
            {
                if (!string.IsNullOrEmpty(item.Value))
                {
                    formattedArgs += $"{QuoteArgument(item.Value)}{" "}";
                }
                else
                {
                    // An empty value adds only a space, so no empty argument is passed and later
                    // values move one place left.
                    formattedArgs += $"{string.Empty}{" "}";
                }
            }

            Process process = new Process
            {
                StartInfo =
                {
                    FileName = "\"" + formattedInputArray.Key + "\""
                }
            };
            if (!string.IsNullOrEmpty(formattedArgs)) process.StartInfo.Arguments = formattedArgs;

            // CreateNoWindow only takes effect when UseShellExecute is false.
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            process.Start();
            // Blocks the caller until the process exits, with no timeout.
            process.WaitForExit();
        }

        /// <summary>
        /// Follows the Windows argument parsing rules: backslashes before a quote are doubled and
        /// the quote escaped, and trailing backslashes are doubled because the closing quote
        /// follows; a"b becomes "a\"b" and c:\d\ becomes "c:\d\\".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        public static bool IsValidUri(string path)
        {
            bool isValidUri = Uri.TryCreate(path, UriKind.Absolute, out Uri uriResult)
                          && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);

            return isValidUri;
        }

        /// <summary>
        /// For "\"C:\x.exe\" -a b", splitting on '"' gives "", "C:\x.exe" and " -a b"; the rest
        /// splits on spaces into -a and b. Quotes inside arguments are lost. A path without a
        /// leading quote is used whole, with no arguments.
        /// </summary>
        public static KeyValuePair<string, List<string>> GetFormattedPathAndArguments(string path)
        {
            string fileName = "";
            List<string> arguments = new List<string>();
            if (path.StartsWith("\""))
            {
                var splittedString = path.Split('"');
                fileName = splittedString[1];
                string argString = "";
                for (int i = 2; i < splittedString.Length; i++)
                {
                    argString += splittedString[i];
                }
                argString = argString.Replace("\"", "");

                arguments = argString.Split(' ').ToList().Where(x => !string.IsNullOrEmpty(x)).ToList();
            }
            else
            {
                fileName = path;
            }
            return new KeyValuePair<string, List<string>>(fileName, arguments);
        }

        /// <summary>
        /// Builds the same positional string as CallExternalExe, but skips entries with an empty
        /// key.
        /// </summary>
        public static string GetArgumetsStringForExe(List<KeyValuePair<string, string>> paramMap)
        {
            string argsString = string.Empty;
            foreach (var item in paramMap)
            {
                if (!string.IsNullOrEmpty(item.Key))
                {
                    if (!string.IsNullOrEmpty(item.Value))
                    {
                        argsString += $"{QuoteArgument(item.Value)}{" "}";
                    }
                    else
                    {
                        argsString += $"{string.Empty}{" "}";
                    }
                }
            }
            return argsString;
        }
        /// <summary>
        /// The result keeps its leading '&amp;', unlike the query built in CallExternalWebAPI.
        /// </summary>
        public static string GetArgumetsStringForWebUri(List<KeyValuePair<string, string>> paramMap)
        {
            string argsString = string.Empty;
            foreach (var item in paramMap)
            {
                if (!string.IsNullOrEmpty(item.Key))
                {
                    if (!string.IsNullOrEmpty(item.Value))
                    {
                        argsString += $"{'&'}{item.Key}={item.Value}";
                    }
                    else
                    {
                        argsString += $"{'&'}{item.Key}={string.Empty}";

                    }
                }
            }
            return argsString;
        }
        #endregion



    }
}
