/*
 * Groups the app's fixed settings as compile-time constants: key names for storage, preferences
 * and app properties, messaging and analytics names, store link prefixes, time limits and PIN
 * settings. Being const, each value is inlined into every caller at compile time, so callers in
 * other assemblies keep the old value until they are rebuilt.
 */
namespace brataVik.Constants
{
    public static class AppConstants
    {
        public const string BrataVikBotUserName = "iTransplant";
        public const int MaxSearchResultCaseCount = 20;
        public const int MinSearchQueryLength = 4;
        public const string DebugEmailSubject = "brataVik Debug Info";
        public const string EmbeddedResourceLogoFilePath = "brataVik.Images.Logos";
        public const string EmbeddedResourceLogoFileExtension = ".svg";
        /// <summary>
        /// 10000 milliseconds, that is 10 seconds.
        /// </summary>
        public const int MaxLoadingIndicatorDurationMilliseconds = 10000;

        public static class AppCenterEvents
        {
            public const string MemoryPressure = "Memory Pressure";

            public static class Parameters
            {
                public const string UserName = "UserName";
                public const string Device = "Device";
                public const string OsVersion = "OS Version";
            }
        }

        public static class AppStoreProperties
        {
            /// <summary>
            /// Both base URLs end exactly where an app id begins ("id" and "?id="), so a store link
            /// is the base followed directly by the id with no separator.
            /// </summary>
            public const string AppleStoreBaseUrl = "https://apps.apple.com/app/id";
            public const string AppleStoreiTransplantAppId = "APPLE_STORE_APP_ID";
            public const string GooglePlayStoreBaseUrl = "https://play.google.com/store/apps/details?id=";
            public const string GooglePlayStoreiTransplantAppId = "GOOGLE_PLAY_APP_ID";
        }

        public static class ApplicationProperties
        {
            public const string SiteTypeTraining = "SiteTypeTraining";
            /// <summary>
            /// Key names in these groups mix snake_case and PascalCase; each must keep the exact
            /// spelling already in use, so keep them as written.
            /// </summary>
            public const string LoginTime = "login_time";
            public const string LastKnownAppActivityTime = "LastKnownAppActivityTime";
            public const string UserSessionState = "UserSessionState";
            public const string DatabasePerformanceLastOn = "database_perf_last_on";
        }

        public static class MessagingCenter
        {
            public const string ClearHostMessage = "ClearHost";
            public const string LogoutMessage = "Logout";
            public const string AutoLogoutMessage = "AutoLogout";
            public const string RefreshIsPinEnabledMessage = "RefreshIsPinEnabled";
        }

        public static class PinAuthentication
        {
            /// <summary>
            /// Each is a one-character string: a filled circle and a hollow circle.
            /// </summary>
            public const string CensoredPassword = "●";
            public const string BlankPassword = "○";
            public const int NumberOfAttemptsAllowed = 5;
            public const int PinReAuthDelay = 1;
        }

        /// <summary>
        /// These values are key names, not the stored data; changing one leaves any entry already
        /// saved under the old name in place, and that entry is no longer reached through the new
        /// key.
        /// </summary>
        public static class SecureStorage
        {
            public const string UserId = "user_id";
            public const string Username = "user_name";
            public const string UserToken = "user_token";
            public const string TargetHost = "target_host";
            public const string DeviceToken = "device_token";
            public const string UserPin = "user_pin";
            public const string PinFailedAttempts = "pin_failed_attempts";
        }

        /// <summary>
        /// All in seconds: messages 5, chat rooms 15, users 60, so the message interval fits 12
        /// times into the user interval.
        /// </summary>
        public static class SyncInterval
        {
            public const int ChatRoomsRefreshIntervalSeconds = 15;
            public const int UserRefreshIntervalSeconds = 60;
            public const int MessagesRefreshIntervalSeconds = 5;
        }

        public static class UserPreferences
        {
            public const string Country = "country";
            public const string IncludeTrainingEnvironments = "include_training_environments";
        }
    }
}
