/*
 * On each appearance, the page sets IsTraining from a stored application property and turns on iOS
 * safe-area layout.
 */
using brataVik.Constants;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace brataVik.Views
{
    public class EnvironmentContextBasePage : BasePage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A missing key gives false; a stored value that is not a boxed bool makes the cast
            // throw.
            IsTraining = Xamarin.Forms.Application.Current.Properties.TryGetValue(AppConstants.ApplicationProperties.SiteTypeTraining, out object isTraining) && (bool)isTraining;
            
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

        }
    }
}
