/*
 * Sets up log4net for the application and hands out ILogger wrappers. ConfigureLogPath builds a
 * file path under the common application data folder and publishes it as a global property before
 * it loads the XML configuration. GetLogger wraps a logger from the default repository.
 * GetLicenseLog builds a separate repository in code, with its own rolling file, so license
 * messages are kept apart from the main configuration, and reuses that repository on later calls.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Filter;
using log4net.Layout;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace NCheck.Core.LoggerUtil
{
    public static class LoggerManager
    {
        public static void ConfigureLogPath(string productName, string appName)
        {
            log4net.Repository.ILoggerRepository repository = LogManager.GetRepository();
            var logPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Example: product "P" and app "A" give <CommonApplicationData>\P\log\client\ALog.txt.
            logPath = Path.Combine(logPath, productName + "\\log\\client\\" + appName + "Log.txt");
            log4net.ILog log = LogManager.GetLogger("Presence");
           // Set before Configure so that the property already exists when the XML configuration
           // is read.
           log4net.GlobalContext.Properties["LogFilePath"] = logPath;
            log4net.Config.XmlConfigurator.Configure();
        }

        /// <summary>
        /// Each call returns a new wrapper around the default repository's logger for the given
        /// type.
        /// </summary>
        public static NCheck.Core.LoggerUtil.ILogger GetLogger(Type type)
        {
            return new Log4NetWrapper(type);
        }

        /// <summary>
        /// The license repository is created once per process. productName affects the file path
        /// only on that first call, and later calls reuse the existing repository whatever product
        /// they pass.
        /// </summary>
        public static NCheck.Core.LoggerUtil.ILogger GetLicenseLog(string productName)
        {
            string repositoryName = string.Format("{0}Repository", "LicenseLog");
            string loggerName = string.Format("{0}Logger", "LicenseLog");

            // Looks the repository up by name so that a second call does not try to create it
            // again.
            var log4NetRepository = LogManager.GetAllRepositories().FirstOrDefault(x => x.Name.Equals(repositoryName));
            if (log4NetRepository == null)
            {
                var layout = new PatternLayout
                {
                    ConversionPattern = "%date{yyyy-MM-dd HH:mm:ss.fff} %logger % thread %-5level % logger - %message %newline %exception"
                };
                // log4net components apply their settings only after ActivateOptions, so each one
                // is activated before it is attached.
                layout.ActivateOptions();

                var levelFilter = new LevelMatchFilter();
                levelFilter.LevelToMatch = log4net.Core.Level.All;
                levelFilter.ActivateOptions();

                var logPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                logPath = Path.Combine(logPath, productName, "log", "client", "LicenseManagerLog.txt");

                // Rolls by size: once the file passes 1,000,000 bytes it becomes a numbered
                // backup, and at most five backups are kept. MinimalLock holds the file open only
                // while writing.
                var fileAppender = new RollingFileAppender
                {
                    AppendToFile = true,
                    //// get base file name with full path
                    File = logPath,
                    Layout = layout,
                    MaxSizeRollBackups = 5,
                    MaxFileSize = 1000000,
                    RollingStyle = RollingFileAppender.RollingMode.Size,
                    StaticLogFileName = true,
                    Encoding = System.Text.Encoding.UTF8,
                    LockingModel = new FileAppender.MinimalLock(),
                    Name = string.Format("{0}Appender", "LicenseLog")
                };
                fileAppender.AddFilter(levelFilter);
                fileAppender.ActivateOptions();

                // Configure Repository
                var repository = LogManager.CreateRepository(repositoryName);
                // Attaches the appender to this repository only, so license messages stay out of
                // the default repository's output.
                BasicConfigurator.Configure(repository, fileAppender);

            }

            // Return the Logger ( in the repository )
            return new Log4NetWrapper(LogManager.GetLogger(repositoryName, loggerName));
        }
    }
}
