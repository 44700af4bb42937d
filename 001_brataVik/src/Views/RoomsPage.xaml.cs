using System;
using Microsoft.Extensions.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using brataVik.Extensions;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.ViewModels;

namespace brataVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomsPage : EnvironmentContextBasePage
    {
        private readonly ILogger _logger;

        public RoomsPage()
        {
            InitializeComponent();
            _logger = LoggingHelper.Log();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var context = BindingContext.Resolve<RoomsPageViewModel>(_logger);

            // Set here because only the page has the list; the view model runs it after it
            // rebuilds the rooms.
            context.ScrollUpCommand = new Command(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (context.ChatRooms.Count > 0)
                    {
                        ChatRoomList.ScrollTo(0, position: ScrollToPosition.Start, animate: false);
                    }
                });
            });
        }

        /// <summary>
        /// Opens the picked room. The pick is cleared at once, so the same room can be opened
        /// again after coming back; the cleared selection fires this again and is ignored.
        /// </summary>
        private void ChatRoomList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ChatRoomList.SelectedItem is ChatRoom chatRoom)
            {
                ChatRoomList.SelectedItem = null;
                BindingContext.Resolve<RoomsPageViewModel>(_logger).NavigateToMessagesPageCommand.Execute(chatRoom);
            }
        }

        /// <summary>
        /// Opens the room of the picked search result; the "no results" row has no room and is
        /// not opened.
        /// </summary>
        private void SearchResultList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SearchResultList.SelectedItem is ChatRoomSearchResult searchResult)
            {
                SearchResultList.SelectedItem = null;

                if (searchResult.ChatRoomId != Guid.Empty)
                {
                    var context = BindingContext.Resolve<RoomsPageViewModel>(_logger);
                    context.SelectedChatRoom = searchResult;
                    context.SelectChatRoomCommand.Execute(null);
                }
            }
        }
    }
}
