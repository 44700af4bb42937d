// Stands in for Xamarin.Forms.Platform.Android's Forms.Init: gives Xamarin.Forms the platform it needs to run.
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);

            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();

            // Xamarin.Forms.Xaml gives DependencyService the loader of XAML resource files (merged dictionaries by
            // Source): it has to be loaded before the assemblies are scanned.
            Registrar.ExtraAssemblies = new[] { typeof(Xamarin.Forms.Xaml.Extensions).Assembly };

            // The app's [assembly: ExportRenderer] entries, which the phone stand-in uses as Android's platform does.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }
}
