/*
 * Each time the page appears, it runs the base page's appearance handling and then sets the
 * Country control's selected index to the default from UserSettingHelpers.
 */
using FFImageLoading.Svg.Forms;
using brataVik.Helpers;
using brataVik.ViewModels.RegistrationLogin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brataVik.Views.RegistrationLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreRegistrationPage : BasePage
    {
        public PreRegistrationPage()
        {
            InitializeComponent();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Because this runs on every appearance, any country chosen earlier is replaced by the
            // default when the user comes back to this page.
            Country.SelectedIndex = UserSettingHelpers.GetDefaultCountry();
        }
    }
}
