namespace brataVik.Models
{
    /// <summary>
    /// Settings read from configuration, with defaults in minutes. A logout after PIN expiry waits
    /// 1440 minutes by default, twelve times the 120-minute inactivity default.
    /// </summary>
    public class ConfigurableAppSettings
    {
        /// <summary>
        /// Gets or sets the time in minutes to wait before automatically logging out a user based on inactivity.
        /// </summary>
        public int AutoLogoutDelay { get; set; } = 120;

        /// <summary>
        /// Gets or sets the time in minutes to wait before requiring pin entry (called when app is backgrounded).
        /// </summary>
        public int PinTriggerDelay { get; set; } = 120;

        /// <summary>
        /// Gets or sets the time in minutes to wait before logging a user out when the pin timeout has expired.
        /// </summary>
        public int PinAutoLogoutDelay { get; set; } = 1440;
    }
}
