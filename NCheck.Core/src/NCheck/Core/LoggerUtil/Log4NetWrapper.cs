/*
 * Adapts a log4net logger to the ILogger interface, passing each call and each enabled check
 * straight through to the wrapped logger. It is built either from a type, which fetches that
 * type's logger from the default repository, or from a logger obtained elsewhere.
 */
using log4net;
using log4net.Appender;
using System;

namespace NCheck.Core.LoggerUtil
{
    public class Log4NetWrapper : NCheck.Core.LoggerUtil.ILogger
    {
        private readonly log4net.ILog _logger;

        public Log4NetWrapper(Type type)
        {
            _logger = LogManager.GetLogger(type);
        }

        public Log4NetWrapper(log4net.ILog logger)
        {
            _logger = logger;
        }

        public void Info(object message)
        {
            _logger.Info(message);
        }

        public bool IsInfoEnabled => _logger.IsInfoEnabled;

        public void Error(object message)
        {
            _logger.Error(message);
        }

        public void Error(object message, Exception ex)
        {
            _logger.Error(message, ex);
        }

        public bool IsErrorEnabled => _logger.IsErrorEnabled;

        public void Debug(object message)
        {
            _logger.Debug(message);
        }

        public bool IsDebugEnabled => _logger.IsDebugEnabled;
    }
}
