/*
 * Bridges Castle Core logging onto Microsoft.Extensions.Logging. The factory hands out
 * CastleLogger instances, and each one wraps an ILogger that the shared MS logger factory creates
 * under the same name. Castle's LevelFilteredLogger base drops messages below the logger's level
 * before Log is called. Log then translates the Castle level to the MS level and writes the
 * message.
 */
using System;
using Castle.Core.Logging;
using Microsoft.Extensions.Logging;
using MsLoggerFactory = Microsoft.Extensions.Logging.ILoggerFactory;

namespace Peltafen.Compliance.SosModule.Host
{
    /// <summary>
    /// Sends what ABP and the module write to their Castle loggers to the host's console log.
    /// </summary>
    public class CastleLoggerFactory : AbstractLoggerFactory
    {
        private readonly MsLoggerFactory _loggerFactory;

        public CastleLoggerFactory(MsLoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
        }

        /// <summary>
        /// Without an explicit level, Castle's own filter uses Debug as the threshold. The MS
        /// logging configuration can still filter further by category.
        /// </summary>
        public override Castle.Core.Logging.ILogger Create(string name) => new CastleLogger(_loggerFactory, name, LoggerLevel.Debug);

        public override Castle.Core.Logging.ILogger Create(string name, LoggerLevel level) => new CastleLogger(_loggerFactory, name, level);

        private class CastleLogger : LevelFilteredLogger
        {
            private readonly MsLoggerFactory _loggerFactory;
            private readonly Microsoft.Extensions.Logging.ILogger _logger;

            public CastleLogger(MsLoggerFactory loggerFactory, string name, LoggerLevel level) : base(name, level)
            {
                _loggerFactory = loggerFactory;
                _logger = loggerFactory.CreateLogger(name);
            }

            /// <summary>
            /// The child's name joins the parent's with a dot, so "Abp" plus "Uow" becomes category
            /// "Abp.Uow". The child keeps the parent's level and shares the same MS factory.
            /// </summary>
            public override Castle.Core.Logging.ILogger CreateChildLogger(string loggerName) =>
                new CastleLogger(_loggerFactory, Name + "." + loggerName, Level);

            protected override void Log(LoggerLevel loggerLevel, string loggerName, string message, Exception exception)
            {
                // Any Castle level not listed here falls through to Trace.
                var level = loggerLevel switch
                {
                    LoggerLevel.Fatal => LogLevel.Critical,
                    LoggerLevel.Error => LogLevel.Error,
                    LoggerLevel.Warn => LogLevel.Warning,
                    LoggerLevel.Info => LogLevel.Information,
                    LoggerLevel.Debug => LogLevel.Debug,
                    _ => LogLevel.Trace
                };
                // The message goes in as the value of the "{Message}" template argument, so braces
                // inside the message text are never parsed as placeholders.
                _logger.Log(level, exception, "{Message}", message);
            }
        }
    }
}
