/*
 * Code-behind for the verification-code page. The constructor only builds the XAML-defined view,
 * and all behaviour lives in its view model.
 */
using FFImageLoading.Forms;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using brataVik.Converters;
using brataVik.Validation;
using brataVik.ViewModels.RegistrationLogin;
using Microsoft.Extensions.Logging;
using brataVik.ViewModels;

namespace brataVik.Views.RegistrationLogin
{
    public partial class VerificationCodePage : BasePage
    {
        public VerificationCodePage()
        {
            InitializeComponent();
        }
    }
}
