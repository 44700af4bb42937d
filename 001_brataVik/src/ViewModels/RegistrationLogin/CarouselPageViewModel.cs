using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using brataVik.Services.Interfaces;
using brataVik.Views.RegistrationLogin;
using Xamarin.Forms;

namespace brataVik.ViewModels.RegistrationLogin
{
    /// <summary>
    /// Welcome screen: a carousel of embedded pictures and "Get Started", which opens the login
    /// page.
    /// </summary>
    public class CarouselPageViewModel : BaseViewModel
    {
        public CarouselPageViewModel(IAppNavigationService appNavigationService) : base(appNavigationService)
        {
            NavigateToLoginCommand = new Command(async () => await NavigateToLogin());
        }

        /// <summary>
        /// Image sources for the carousel, as resource URIs of SVGs embedded in this assembly.
        /// </summary>
        public IEnumerable<string> CarouselImages { get; } = new List<string>
        {
            "resource://brataVik.Images.Carousel1.svg",
            "resource://brataVik.Images.Carousel2.svg",
            "resource://brataVik.Images.Carousel3.svg"
        };

        public ICommand NavigateToLoginCommand { get; }

        private async Task NavigateToLogin()
        {
            await AppNavigationService.NavigateToAsync<LoginPage>();
        }
    }
}
