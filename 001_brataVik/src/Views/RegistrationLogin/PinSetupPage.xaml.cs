using brataVik.Core.Utilities;
using brataVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace brataVik.Views.RegistrationLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinSetupPage : BasePage
    {
        /// <summary>
        /// Page is bound to PinSetupPageViewModel; all keypad, digit and button state lives there.
        /// </summary>
        public PinSetupPage()
        {
            // Loads the XAML, including PinPageStyles.xaml resources the styles require.
            InitializeComponent();
        }
    }
}
