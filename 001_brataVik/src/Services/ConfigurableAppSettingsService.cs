/*
 * Validates three delays in minutes and stores them in Xamarin.Essentials Preferences as
 * invariant-culture strings. Get rebuilds all three on each call and falls back to the default
 * whenever a key is missing or its text does not parse. Each setter checks a range and then hands
 * off to Save, which writes only a valid value. The two PIN setters also compare against the other
 * PIN delay as it is stored now, so the order in which a caller changes the two PIN delays decides
 * whether a change is accepted.
 */
using System.Globalization;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Xamarin.Essentials;

namespace brataVik.Services
{
    /// <summary>
    /// Keeps the three delays, in minutes, in the preferences so they survive a restart; a value
    /// never set reads as the default of ConfigurableAppSettings.
    /// </summary>
    public class ConfigurableAppSettingsService : IConfigurableAppSettingsService
    {
        private const string AutoLogoutDelayKey = "auto_logout_delay";
        private const string PinTriggerDelayKey = "pin_trigger_delay";
        private const string PinAutoLogoutDelayKey = "pin_auto_logout_delay";

        /// <summary>
        /// Bounds are inclusive. 2 and 120 are accepted for the auto-logout and PIN trigger delays,
        /// and 1 and 121 are rejected.
        /// </summary>
        private const int MinimumDelay = 2;
        private const int MaximumDelay = 120;
        /// <summary>
        /// Applies only to the PIN auto-logout delay: 1440 minutes, which is 24 hours.
        /// </summary>
        private const int MaximumPinAutoLogoutDelay = 1440;

        public ConfigurableAppSettings Get()
        {
            var defaults = new ConfigurableAppSettings();

            return new ConfigurableAppSettings
            {
                AutoLogoutDelay = Read(AutoLogoutDelayKey, defaults.AutoLogoutDelay),
                PinTriggerDelay = Read(PinTriggerDelayKey, defaults.PinTriggerDelay),
                PinAutoLogoutDelay = Read(PinAutoLogoutDelayKey, defaults.PinAutoLogoutDelay)
            };
        }

        public ConfigurableAppSettingResult SetAutoLogoutDelayTime(int minutes)
        {
            var valid = minutes >= MinimumDelay && minutes <= MaximumDelay;

            // The stored delay is read only so that a rejected value can be answered with what is
            // kept.
            return Save(AutoLogoutDelayKey, minutes, valid, Get().AutoLogoutDelay);
        }

        public ConfigurableAppSettingResult SetPinTriggerDelayTime(int minutes)
        {
            var settings = Get();
            // The PIN prompt must come before the PIN session runs out.
            var valid = minutes >= MinimumDelay && minutes <= MaximumDelay && minutes < settings.PinAutoLogoutDelay;

            return Save(PinTriggerDelayKey, minutes, valid, settings.PinTriggerDelay);
        }

        public ConfigurableAppSettingResult SetPinAutoLogoutDelayTime(int minutes)
        {
            var settings = Get();
            // The check is strict. With a trigger of 5, a value of 5 is rejected and 6 is
            // accepted. To raise the trigger to 30, this delay must already be above 30.
            var valid = minutes >= MinimumDelay && minutes <= MaximumPinAutoLogoutDelay && minutes > settings.PinTriggerDelay;

            return Save(PinAutoLogoutDelayKey, minutes, valid, settings.PinAutoLogoutDelay);
        }

        private static ConfigurableAppSettingResult Save(string key, int minutes, bool valid, int storedMinutes)
        {
            // An invalid value is not stored; the caller gets the stored value back to show again.
            if (!valid)
            {
                return new ConfigurableAppSettingResult { Success = false, Value = storedMinutes };
            }

            // Saved with the invariant culture, so Read parses it back the same way whatever the
            // device locale.
            Preferences.Set(key, minutes.ToString(CultureInfo.InvariantCulture));

            return new ConfigurableAppSettingResult { Success = true, Value = minutes };
        }

        private static int Read(string key, int defaultMinutes)
        {
            // A missing key comes back as null, which TryParse rejects, so the default is used.
            var stored = Preferences.Get(key, null);

            return int.TryParse(stored, NumberStyles.Integer, CultureInfo.InvariantCulture, out var minutes) ? minutes : defaultMinutes;
        }
    }
}
