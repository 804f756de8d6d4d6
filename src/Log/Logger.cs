/*
 * Static helpers that send error, info and debug messages to the log4net logger named "File". All
 * three methods use one logger instance, fetched by the static field initializer.
 */
using System;
using log4net;

namespace MELVENIX.Log
{
    [Serializable]
    public static class Logger
    {
        public static void LogError(string message, Exception ex)
        {
            logger.Error(message, ex);
        }

        public static void LogInfo(string message)
        {
            logger.Info(message);
        }

        public static void LogDebug(string message)
        {
            logger.Debug(message);
        }

        private static ILog logger = LogManager.GetLogger("File");
    }
}
