/*
 * Builds the page's controls from its XAML and, whenever the page appears, selects the Country
 * picker entry at the default index from user settings.
 */
using Xamarin.Forms;
using brataVik.ViewModels.RegistrationLogin;
using Xamarin.Forms.Xaml;
using brataVik.Helpers;
namespace brataVik.Views.RegistrationLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : BasePage
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so any earlier country choice is reset to the default.
            Country.SelectedIndex = UserSettingHelpers.GetDefaultCountry();
        }
    }
}
