/*
 * Logging contract with info, error and debug messages, plus checks for whether each level is
 * enabled.
 */
using System;

namespace NCheck.Core.LoggerUtil
{
    public interface ILogger
    {
        void Info(object message);

        bool IsInfoEnabled { get; }

        void Error(object message);

        void Error(object message, Exception ex);

        void Debug(object message);

        bool IsErrorEnabled { get; }

        bool IsDebugEnabled { get; }
    }
}
