/*
 * Runs local database maintenance at most once every eight hours. The last run time is kept both
 * in a field and in persisted application properties, so the interval survives restarts.
 * CheckAndPerform loads the stored time on first use and then compares it with the clock.
 * UpdateLastRun writes the new time back in round-trip format and saves the properties.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using brataVik.Constants;
using brataVik.Helpers;
using brataVik.Services.Interfaces;
using EnsureThat;
using Microsoft.Extensions.Logging;
using Xamarin.Forms;

namespace brataVik.Services
{
    public class DatabaseMaintenance : IDatabaseMaintenance
    {
        private readonly ILocalDatabaseService _localDatabaseService;
        /// <summary>
        /// MinValue marks that the stored time has not yet been loaded by this instance.
        /// </summary>
        private DateTime _lastRun = DateTime.MinValue;

        public DatabaseMaintenance(ILocalDatabaseService localDatabaseService)
        {
            _localDatabaseService = EnsureArg.IsNotNull(localDatabaseService);
        }

        public async Task CheckAndPerform()
        {
            LoggingHelper.Log().LogInformation("Entered CheckAndPerform");

            if (_lastRun == DateTime.MinValue)
            {
                if (Application.Current.Properties.TryGetValue(
                        AppConstants.ApplicationProperties.DatabasePerformanceLastOn,
                        out var perfLastOn) &&
                    DateTime.TryParse(
                        (string) perfLastOn,
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeLocal,
                        out var lastRun))
                {
                    _lastRun = lastRun;
                }
                else
                {
                    // With no stored or parsable time, the current time is recorded, so the first
                    // maintenance waits a full eight hours instead of running now.
                    await UpdateLastRun();
                }
            }

            // Example: a last run at 09:00 gives a threshold of 17:00, so a check at 16:59 does
            // nothing and a check at 17:01 runs maintenance.
            if (_lastRun.AddHours(8) < DateTime.Now)
            {
                await _localDatabaseService.PerformMaintenance();
                await UpdateLastRun();
            }
        }

        private async Task UpdateLastRun()
        {
            _lastRun = DateTime.Now;

            Application.Current.Properties[
                AppConstants.ApplicationProperties.DatabasePerformanceLastOn] =
                    _lastRun.ToString("O", CultureInfo.InvariantCulture);

            await Application.Current.SavePropertiesAsync();
        }
    }
}
