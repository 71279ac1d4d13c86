using System;
using System.Windows.Forms;
using NCheck.Core.Util;
using NCheck.Core.Resources;

namespace DiagnosticFileGenerator
{
    /// <summary>
    /// Usage: 
    ///     DiagnosticFileGenerator.exe --Advanced                                - For advanced diagnostics
    ///     DiagnosticFileGenerator.exe -Advanced                                 - For advanced diagnostics
    ///     DiagnosticFileGenerator.exe                                           - For non advanced diagnostics
    /// </summary>
    class Program
    {
        /// <summary>
        /// Entry point for Diagnostic File Generator
        /// </summary>
        /// <param name="args">command-line arguments; any argument turns on advanced diagnostics</param>
        static void Main(string[] args)
        {
            try
            {
                String applicationName = NCheck.Core.Util.URLUtils.ApplicationConfig.APPLICATION_NAME;
                bool advanced = false;
                if (args != null && args.Length != 0) advanced = true;
                string filePath = DiagnosticUtil.GenrateDiagnosticsText(applicationName, advanced);
                MessageBox.Show(Resource.DiagnosticFileSuccessfullyGeneratedAndSavedMessage_Str + "\n" + filePath);
            }
            catch (Exception)
            {
                MessageBox.Show(Resource.ErrorGeneratingDiagnosticInformation_Str);
            }
        }     
    }
}
