using Xamarin.Forms.Xaml;
using brataVik.Helpers;

namespace brataVik.Views.RegistrationLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BasePage
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the country cleared after a login is picked again; the
            // index change also fires ValidateCountryCommand through the picker behavior.
            Country.SelectedIndex = UserSettingHelpers.GetDefaultCountry();
        }
    }
}
