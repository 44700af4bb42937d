using System.Threading.Tasks;

namespace brataVik.Services.Interfaces
{
    public interface INotificationRegistrationService
    {
        /// <summary>
        /// Registers this device's push token with the hub for the logged-in user.
        /// </summary>
        Task RegisterDevice();

        /// <summary>
        /// Removes this device's registration; it runs while the user token still exists.
        /// </summary>
        Task UnregisterDevice();

        /// <summary>
        /// Registers again after the push token changed.
        /// </summary>
        Task RefreshRegistration();
    }
}
