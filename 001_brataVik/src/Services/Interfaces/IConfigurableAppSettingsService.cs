using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// The delays a user can change on the About page, in minutes.
    /// </summary>
    public interface IConfigurableAppSettingsService
    {
        ConfigurableAppSettings Get();

        ConfigurableAppSettingResult SetAutoLogoutDelayTime(int minutes);

        ConfigurableAppSettingResult SetPinTriggerDelayTime(int minutes);

        ConfigurableAppSettingResult SetPinAutoLogoutDelayTime(int minutes);
    }
}
