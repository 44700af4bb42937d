/*
 * Backs a page that lists chat commands, lets the user search them, and hands the chosen command's
 * id back to the messages page. Initialize stores the room navigation data. ReloadChatCommands and
 * OnDaldanexCommandSelected both read that data, so Initialize must run before either of them.
 * ReloadChatCommands fills a sorted list and sets the page title from the room. SearchChatCommands
 * rebuilds MatchingChatCommands for queries of at least two characters. Both selection commands
 * end in OnDaldanexCommandSelected, which writes the id into the shared navigation data and
 * navigates back.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.DTO.Navigation;
using brataVik.Models;
using brataVik.Services.Interfaces;
using brataVik.Views.Messages;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace brataVik.ViewModels.Messages
{
    public class ChatCommandPageViewModel : BaseViewModel
    {
        private readonly IChatCommandService _chatCommandService;
        private readonly IChatRoomService _chatService;
        private ChatCommand _selectedChatCommand;
        private ChatCommandSearchResult _selectedMatchingChatCommand;
        private bool _showNoChatCommandsMessage;
        private bool _isSearchResultVisible;
        private string _searchQuery;
        private ObservableCollection<ChatCommandSearchResult> _matchingChatCommands;

        public ChatRoomNavigationData NavigationData { get; set; }

        public ObservableCollection<ChatCommand> ChatCommands { get; set; }

        public Command SelectedChatCommandChangedCommand { get; }
        public Command SearchChatCommandsCommand { get; }
        public Command SelectMatchingChatCommand { get; }

        public ChatCommand SelectedChatCommand
        {
            get => _selectedChatCommand;
            set => SetProperty(ref _selectedChatCommand, value);
        }

        public bool ShowNoChatCommandsMessage
        {
            get => _showNoChatCommandsMessage;
            set => SetProperty(ref _showNoChatCommandsMessage, value);
        }

        public ObservableCollection<ChatCommandSearchResult> MatchingChatCommands
        {
            // The collection is created on first read, so bindings see an empty collection rather
            // than null before any search. Each search replaces it through the setter.
            get => _matchingChatCommands ?? (_matchingChatCommands = new ObservableCollection<ChatCommandSearchResult>());
            set => SetProperty(ref _matchingChatCommands, value);
        }

        public string SearchQuery
        {
            get => _searchQuery;
            set => SetProperty(ref _searchQuery, value);
        }

        public ChatCommandSearchResult SelectedMatchingChatCommand
        {
            get => _selectedMatchingChatCommand;
            set => SetProperty(ref _selectedMatchingChatCommand, value);
        }

        public bool IsSearchResultVisible
        {
            get => _isSearchResultVisible;
            set => SetProperty(ref _isSearchResultVisible, value);
        }

        public ChatCommandPageViewModel(IChatCommandService chatCommandService,
            IAppNavigationService appNavigationService,
            IChatRoomService chatService) : base(appNavigationService)
        {

            _chatCommandService = EnsureArg.IsNotNull(chatCommandService, nameof(chatCommandService));
            _chatService = EnsureArg.IsNotNull(chatService, nameof(chatService));
            ChatCommands = new ObservableCollection<ChatCommand>();

            SelectedChatCommandChangedCommand = new Command(async () =>
            {
                // Reads SelectedChatCommand when the command runs, so the view must set the
                // selection before firing this command.
                await OnDaldanexCommandSelected(SelectedChatCommand.Id);
            });

            // The view supplies a CancellationToken as the command parameter. Cancellation is
            // checked only once, before the service call.
            SearchChatCommandsCommand = new Command<CancellationToken>(async (cancellationToken) => await
                SearchChatCommands(cancellationToken));

            // The "No results" row carries an empty id and selects nothing.
            SelectMatchingChatCommand = new Command(async () =>
            {
                if (SelectedMatchingChatCommand.CommandId != Guid.Empty)
                    await OnDaldanexCommandSelected(SelectedMatchingChatCommand.CommandId);
            });

        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Reads the data under the "roomdata" key. ReloadChatCommands later uses its RoomId
            // and OnDaldanexCommandSelected writes its CommandId, so it must not be null.
            NavigationData = parameters.GetValue<ChatRoomNavigationData>("roomdata");
        }

        public async Task ReloadChatCommands()
        {
            // The list is emptied before the fetch, so it stays empty while the service call is
            // pending.
            this.ChatCommands.Clear();

            var chatCommands = await _chatCommandService.GetAllChatCommandsAsync();

            // The collection changes, the flag and the title are all applied on the main thread
            // because the view is bound to them.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Items are added sorted by their Command value, not in the order the service
                // returned them.
                foreach (var chatCommandItem in chatCommands.OrderBy(x => x.Command))
                {
                    this.ChatCommands.Add(chatCommandItem);
                }

                // True only when the service returned no commands at all.
                this.ShowNoChatCommandsMessage = !chatCommands.Any();

                var chatRoom = await _chatService.GetAsync(NavigationData.RoomId);
                this.Title = chatRoom.Title;
            });
        }

        private async Task SearchChatCommands(CancellationToken cancellationToken)
        {

            // Visibility is set before the length and cancellation checks. A one-character query
            // therefore shows the results area but keeps the previous matches.
            this.IsSearchResultVisible = !string.IsNullOrWhiteSpace(this.SearchQuery);

            if (cancellationToken.IsCancellationRequested)
                return;

            // For example, "a" stops here and "ab" continues. The check uses the untrimmed text,
            // so " a" has length 2, passes, and is then searched as "a".
            if (string.IsNullOrWhiteSpace(SearchQuery) ||
                SearchQuery.Length < 2)
            {
                return;
            }

            // A fresh collection drops the earlier matches. Assigning it through the setter raises
            // a change notification, so the view rebinds.
            this.MatchingChatCommands = new ObservableCollection<ChatCommandSearchResult>();
            // The trimmed text is written back into SearchQuery, so the bound search box shows it
            // too.
            this.SearchQuery = this.SearchQuery.Trim();
            var results = await _chatCommandService.SearchAsync(this.SearchQuery);

            if (results != null && results.Any())
            {
                // Each result shows its Description and records the query that produced it.
                results.ForEach(x => x.SearchResultDisplay = x.Description);
                results.ForEach(x => x.SearchQuery = this.SearchQuery);
                results.ForEach(x => this.MatchingChatCommands.Add(x));

            }
            else
            {
                // With no matches, a placeholder row is added with an empty id; choosing it does
                // nothing.
                this.MatchingChatCommands.Add(new ChatCommandSearchResult { CommandId = Guid.Empty, SearchResultDisplay = "No results for " + this.SearchQuery });
            }
        }

        public async Task OnDaldanexCommandSelected(Guid chatCommandId)
        {
            // Throws on Guid.Empty, which is why the placeholder row is filtered out before
            // reaching this call.
            Ensure.That(chatCommandId, nameof(chatCommandId)).IsNotDefault();
            // Mutates the same NavigationData object received in Initialize, then passes it back
            // to MessagesPage.
            NavigationData.CommandId = chatCommandId;
            await AppNavigationService.GoBackAsync<MessagesPage, ChatRoomNavigationData>(NavigationData);
        }
    }
}
