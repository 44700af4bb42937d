using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Extensions.Logging;

namespace brataVik.Helpers
{
    /// <summary>
    /// Helper for logging for places that only have access to the static API.
    /// https://github.com/serilog/serilog-extensions-logging
    /// </summary>
    public static class LoggingHelper
    {
        /// <summary>
        /// Log a message. Logging information will be shown via the configured Serilog logger.
        /// </summary>
        public static Microsoft.Extensions.Logging.ILogger Log() => new SerilogLoggerFactory(null, true).CreateLogger(string.Empty);
    }
}
