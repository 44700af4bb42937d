/*
 * Code-behind page that hides its navigation bar, then builds its XAML layout.
 */
using brataVik.ViewModels.RegistrationLogin;

using Xamarin.Forms;

namespace brataVik.Views.RegistrationLogin;

public partial class CarouselPage : BasePage
{
    public CarouselPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();
    }
}
