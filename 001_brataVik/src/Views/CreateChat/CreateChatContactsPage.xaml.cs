using Prism.Navigation;
using brataVik.Extensions;
using brataVik.ViewModels;
using brataVik.ViewModels.CreateChat;
using Microsoft.Extensions.Logging;
using Xamarin.Forms.Xaml;

namespace brataVik.Views.CreateChat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateChatContactsPage : EnvironmentContextBasePage
    {
        private readonly ILogger _logger;

        public CreateChatContactsPage()
        {
            // Must run before anything touches the XAML-bound view.
            InitializeComponent();

            _logger = Helpers.LoggingHelper.Log();
        }

        /// <summary>
        /// Runs each time the page becomes visible, including when the user returns from another
        /// page, so the query reset below happens on every reappearance rather than once at
        /// construction.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Erase the search bar query
            // This prevents the search bar from showing stale results if the user reopens the search page
            BindingContext.Resolve<CreateChatContactsPageViewModel>(_logger)
                .SearchQuery = string.Empty;
        }
    }
}
