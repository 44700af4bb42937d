/*
 * Code-behind that only loads this page's compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brataVik.Views.RegistrationLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : BasePage
    {
        public RegistrationPage()
        {
            // Without this call, the XAML-declared controls are never created.
            InitializeComponent();
        }
    }
}
