/*
 * Code-behind for a Xamarin.Forms page that, each time it appears, resolves its view model from
 * the binding context, initializes it and then resets its switches, and that blocks the hardware
 * back button.
 */
using Microsoft.Extensions.Logging;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using brataVik.Extensions;
using brataVik.Helpers;
using brataVik.ViewModels;

namespace brataVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : BasePage
    {
        private readonly ILogger _logger;

        public ProfilePage()
        {
            InitializeComponent();

            _logger = LoggingHelper.Log();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the view model is re-initialized whenever the page
            // becomes visible again.
            var vm = BindingContext.Resolve<ProfilePageViewModel>(_logger);
            await vm.Initialize();
            await vm.ResetSwitches();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button never
            // pops this page.
            return true;
        }
    }
}
