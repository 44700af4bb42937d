/*
 * Each time this page appears, its search query is prefilled from the view model's associated case
 * description, or set to empty when there is none.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using brataVik.Controls;
using brataVik.ViewModels.CreateChat;
using brataVik.Extensions;
using brataVik.Helpers;
using Microsoft.Extensions.Logging;

namespace brataVik.Views.CreateChat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssociateCasePage : EnvironmentContextBasePage
    {
        private readonly ILogger _logger;
        public AssociateCasePage()
        {
            InitializeComponent();
            _logger = LoggingHelper.Log();
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            var viewModel = BindingContext.Resolve<AssociateCasePageViewModel>(_logger);
            // A missing ChatRoomCreateData or AssociatedCase gives an empty query, but a present
            // case whose Description is null still sets SearchQuery to null.
            viewModel.SearchQuery = viewModel.ChatRoomCreateData?.AssociatedCase != null ? viewModel.ChatRoomCreateData?.AssociatedCase?.Description : string.Empty;
        }
    }
}
