using System;
using Castle.Core.Logging;

namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// Logs an error object: an exception with its message and stack, anything else as its text.
    /// </summary>
    public static class LoggerExtensions
    {
        public static void Fatal(this ILogger logger, object error)
        {
            if (error is Exception e)
                logger.Fatal(e.Message, e);
            else
                logger.Fatal(error?.ToString());
        }

        public static void Warn(this ILogger logger, object error)
        {
            if (error is Exception e)
                logger.Warn(e.Message, e);
            else
                logger.Warn(error?.ToString());
        }
    }
}
