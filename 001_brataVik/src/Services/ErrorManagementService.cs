/*
 * Reports an exception both to the given logger, at the chosen level (critical by default), and to
 * App Center crash tracking as a handled error.
 */
using EnsureThat;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Logging;
using System;

namespace brataVik.Services
{
    public static class ErrorManagementService
    {
        public static void LogException(
            ILogger logger,
            Exception exception,
            LogLevel logLevel = LogLevel.Critical)
        {
            Ensure.That(logger, nameof(logger)).IsNotNull();
            Ensure.That(exception, nameof(exception)).IsNotNull();

            logger.Log(logLevel, exception, "An exception occurred.");

            // MS AppCentre Crash analysis
            Crashes.TrackError(exception);
        }
    }
}
