/*
 * Gathers support details about the app and the signed-in user and hands them to the device's mail
 * composer. SendDebugInfo builds a DebugInfo from the logged-in contact, version tracking and the
 * stored login time. It serializes that object as indented JSON into the message body. The message
 * goes to the configured developer addresses and carries the local SQLite database file as an
 * attachment.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using brataVik.Constants;
using brataVik.Models;
using brataVik.Services.Interfaces;
using EnsureThat;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using brataVik.Helpers;
using Contact = brataVik.Models.Contact;

namespace brataVik.Services
{
    public class DebugInfoService : IDebugInfoService
    {
        private readonly AppSettings _appSettings;
        private readonly IDateTimeService _dateTimeService;
        private readonly IAuthenticationService _authenticationService;

        private ILogger Logger => LoggingHelper.Log();

        public DebugInfoService(
            IAuthenticationService authenticationService,
            IOptions<AppSettings> appSettings,
            IDateTimeService dateTimeService)
        {
            _authenticationService = EnsureArg.IsNotNull(authenticationService, nameof(authenticationService));
            _appSettings = EnsureArg.IsNotNull(appSettings.Value, nameof(appSettings));
            _dateTimeService = EnsureArg.IsNotNull(dateTimeService, nameof(dateTimeService));
        }

        public string GetAppVersion()
        {
            // Joins version and build with a dot; for example, version 2.1 and build 45 give
            // 2.1.45.
            return $"{VersionTracking.CurrentVersion}.{VersionTracking.CurrentBuild}";
        }

        public string GetLastBuildDateTime()
        {
            // The build time is taken from the creation time of the executing assembly's file and
            // formatted for the current culture.
            FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
            return fileInfo.CreationTime.ToString(CultureInfo.CurrentCulture);
        }

        public async Task SendDebugInfo()
        {
            DebugInfo debugInfo = await BuildDebugInfo();
            await ComposeEmail(debugInfo);
        }

        private async Task<DebugInfo> BuildDebugInfo()
        {
            // The contact is dereferenced below without a null check, so a logged-in user is
            // expected here.
            Contact contact = await _authenticationService.GetLoggedInUser();

            // LoginTime falls back to the current local time when no login time was stored in
            // application properties.
            return new DebugInfo
            {
                AppVersion = GetAppVersion(),
                UserId = contact.Id,
                UserName = contact.UserName,
                UserFullName = $"{contact.FirstName} {contact.LastName}",
                LoginTime = Application.Current.Properties.TryGetValue(AppConstants.ApplicationProperties.LoginTime, out var time)
                    ? (string) time
                    : _dateTimeService.GetLocalNow().ToString(CultureInfo.CurrentCulture)
            };
        }

        private async Task ComposeEmail(DebugInfo debugInfo)
        {
            // The local database file is attached with a SQLite MIME type, so developers receive
            // the user's data alongside the JSON summary.
            EmailMessage message = new EmailMessage
            {
                Subject = AppConstants.DebugEmailSubject,
                Body = JsonConvert.SerializeObject(debugInfo, Formatting.Indented),
                To = _appSettings.DevEmails.ToList(),
                Attachments =
                {
                    new EmailAttachment(LocalStorageConstants.DatabasePath, "application/x-sqlite3")
                }
            };

            try
            {
                // Only a missing mail feature is caught and logged as critical; any other failure
                // from the composer reaches the caller of SendDebugInfo.
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Email is not supported on this device
                ErrorManagementService.LogException(Logger, fbsEx, LogLevel.Critical);
            }
        }

    }
}
