/*
 * Registers the Android device registration, device storage and local notification implementations
 * as singletons in the Prism container, so shared code resolving these interfaces gets one shared
 * instance of each.
 */
using brataVik.Droid.PlatformServices;
using brataVik.Droid.PlatformServices.Interfaces;
using brataVik.Services.Interfaces;
using Prism.Ioc;
using Prism;

namespace brataVik.Droid
{
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IDeviceRegistrationService, DeviceRegistrationService>();
            containerRegistry.RegisterSingleton<IDeviceStorageService, AndroidDeviceStorageService>();
            containerRegistry.RegisterSingleton<ILocalNotificationService, LocalNotificationService>();
        }
    }
}
