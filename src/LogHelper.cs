/*
 * Wraps one log4net logger behind static methods, set up once by the static constructor before
 * first use. The constructor builds a named repository and loads log4net.config relative to the
 * current working directory. It then also applies BasicConfigurator, which adds a console
 * appender, so messages reach the console as well as any configured appenders. Each level has a
 * plain overload that passes the message through unchanged and a params overload that runs
 * string.Format first.
 */
using log4net;
using log4net.Config;
using log4net.Repository;
using System.IO;

namespace telleLix.SDK.Core
{
    /// <summary>
    /// Log Helper
    /// </summary>
    public static class LogHelper
    {
        private static ILoggerRepository repository;
        private static log4net.ILog logger;
        static LogHelper()
        {
            repository = LogManager.CreateRepository("NETCoreRepository");
            FileInfo finfo = new FileInfo("log4net.config");
            XmlConfigurator.Configure(repository, finfo);
            BasicConfigurator.Configure(repository);
            logger = LogManager.GetLogger(repository.Name, "LOG");
        }
        /// <summary>
        /// Debug
        /// </summary>
        public static void Debug(string message)
        {
            logger.Debug(message);
        }
        /// <summary>
        /// string.Format throws FormatException when a placeholder has no matching argument, such
        /// as "{1}" with one value; the plain overloads don't format, so braces are safe there.
        /// </summary>
        public static void Debug(string message, params object[] ps)
        {
            logger.Debug(string.Format(message, ps));
        }
        /// <summary>
        /// Info
        /// </summary>
        public static void Infor(string message)
        {
            logger.Info(message);
        }
        public static void Infor(string message, params object[] ps)
        {
            logger.Info(string.Format(message, ps));
        }
        /// <summary>
        /// Warn
        /// </summary>
        public static void Warn(string message)
        {
            logger.Warn(message);
        }
        public static void Warn(string message, params object[] ps)
        {
            logger.Warn(string.Format(message, ps));
        }
        /// <summary>
        /// Error
        /// </summary>
        public static void Error(string message)
        {
            logger.Error(message);
        }
        public static void Error(string message, params object[] ps)
        {
            logger.Error(string.Format(message, ps));
        }
        public static void Error(string message, System.Exception ex)
        {
            logger.Error(message, ex);
        }
        public static void Error(string message, System.Exception ex, params object[] ps)
        {
            logger.Error(string.Format(message, ps), ex);
        }
    }
}
