/*
 * Each time the page appears, it resolves its view model from the binding context, loads the chat
 * room named in the navigation data, and then runs validation if the view model's IsValid already
 * holds a value.
 */
using System.ComponentModel;
using Microsoft.Extensions.Logging;
using Xamarin.Forms;
using brataVik.Extensions;
using brataVik.ViewModels.EditChat;
using brataVik.Helpers;

namespace brataVik.Views.EditChat
{
    [DesignTimeVisible(false)]
    public partial class ChatRoomTitleEditPage : EnvironmentContextBasePage
    {
        private readonly ILogger _logger;

        public ChatRoomTitleEditPage()
        {
            InitializeComponent();
            _logger = LoggingHelper.Log();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            var viewModel = BindingContext.Resolve<ChatRoomTitleEditPageViewModel>(_logger);
            // This is awaited before validation so that Validate works on the loaded room data.
            await viewModel.PopulateChatRoom(viewModel.NavigationData.RoomId);
            if (viewModel.IsValid != null)
            {
                viewModel.Validate();
            }
        }
    }
}
