/*
 * Code-behind for a reset-password page whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brataVik.Views.RegistrationLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordPage : BasePage
    {
        public ResetPasswordPage()
        {
            // Builds the controls declared in XAML; named fields stay null before this call.
            InitializeComponent();
        }
    }
}
