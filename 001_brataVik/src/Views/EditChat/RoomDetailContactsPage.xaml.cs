/*
 * Loads a room's contacts into the page's view model each time the page appears, then clears the
 * search query.
 */
using System.ComponentModel;
using Microsoft.Extensions.Logging;
using brataVik.Extensions;
using brataVik.Helpers;
using brataVik.ViewModels.EditChat;
using Xamarin.Forms.Xaml;

namespace brataVik.Views.EditChat
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomDetailContactsPage : EnvironmentContextBasePage
    {
        private readonly ILogger _logger;

        public RoomDetailContactsPage()
        {
            InitializeComponent();

            _logger = LoggingHelper.Log();
        }

        /// <summary>
        /// Runs on every appearance, so the contacts are reloaded whenever the page is shown again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var pageContext = BindingContext.Resolve<RoomDetailContactsPageViewModel>(_logger);
            await pageContext.PopulateContacts(pageContext.NavigationData.RoomId);
            // Cleared only after the await, once the contacts have been loaded.
            pageContext.SearchQuery = string.Empty;
        }
    }
}
