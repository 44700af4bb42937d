/*
 * Each time the page appears, it gets its view model from the binding context and awaits the
 * loading of the chat room details for the room id held in that view model's navigation data.
 */
using System;
using brataVik.Extensions;
using brataVik.Helpers;
using brataVik.ViewModels;
using brataVik.ViewModels.EditChat;
using Microsoft.Extensions.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brataVik.Views.EditChat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomDetailPage
    {
        private readonly ILogger _logger;

        public RoomDetailPage()
        {
            InitializeComponent();
            // The logger is set here so that it exists before OnAppearing hands it to Resolve.
            _logger = LoggingHelper.Log();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var viewModel = BindingContext.Resolve<RoomDetailPageViewModel>(_logger);

            // This runs on every appearance, so coming back to the page loads the room details
            // again.
            await viewModel.PopulateChatRoomDetails(viewModel.NavigationData.RoomId);
        }
    }
}
