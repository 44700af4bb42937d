/*
 * Drives a case-search page used while a chat is being created. The user's query goes to the hub
 * API, the returned cases fill MatchingCases, and picking one stores it in the shared
 * chat-creation data and returns to the create-chat page. That data arrives under the
 * "createchatdata" navigation key in Initialize. It travels back the same way, through
 * CaseSelected or, when the user leaves another way, through OnNavigatedFrom. Each search resets
 * all result state before running, and results from a cancelled search are dropped.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using EnsureThat;
using brataVik.Constants;
using brataVik.DTO.Hub.Response;
using brataVik.DTO.Navigation;
using brataVik.Services.Interfaces;
using brataVik.Views.CreateChat;
using Prism.Navigation;
using Xamarin.Forms;

namespace brataVik.ViewModels.CreateChat
{
    public class AssociateCasePageViewModel : BaseViewModel
    {
        public ObservableCollection<DaldanexCaseData> MatchingCases
        {
            get => _matchedCases;
            set => SetProperty(ref _matchedCases, value);
        }

        public ChatRoomCreateNavigationData ChatRoomCreateData { get; set; }

        public string SearchQuery
        {
            get => _searchQuery;
            set => SetProperty(ref _searchQuery, value);
        }

        public int TotalCaseCountNotDisplayed
        {
            get => _totalCaseCountNotDisplayed;
            set => SetProperty(ref _totalCaseCountNotDisplayed, value);
        }

        /// <summary>
        /// True when the hub reported more total matches than it returned, so the list shown is
        /// only part of the result.
        /// </summary>
        public bool SearchTooBroad
        {
            get => _searchTooBroad;
            set => SetProperty(ref _searchTooBroad, value);
        }

        public bool ShowNoResultsMessage
        {
            get => _showNoResultsMessage;
            set => SetProperty(ref _showNoResultsMessage, value);
        }

        private readonly IHubApiService _hubApiService;
        private readonly IDialogService _dialogService;

        private string _searchQuery;
        private int _totalCaseCountNotDisplayed;
        private bool _searchTooBroad;
        private bool _showNoResultsMessage;
        private ObservableCollection<DaldanexCaseData> _matchedCases;

        public ICommand SearchDaldanexCaseCommand { get; }
        public ICommand CaseSelectedCommand { get; }

        public AssociateCasePageViewModel(IHubApiService hubApiService,
            IAppNavigationService appNavigationService,
            IDialogService dialogService)
            : base(appNavigationService)
        {
            _hubApiService = EnsureArg.IsNotNull(hubApiService, nameof(hubApiService));
            _dialogService  = EnsureArg.IsNotNull(dialogService, nameof(dialogService));

            MatchingCases = new();

            SearchDaldanexCaseCommand = new Command<CancellationToken>(async (cancellationToken) =>
            {
                await SearchDaldanexCase(cancellationToken);
            });

            CaseSelectedCommand = new Command<DaldanexCaseData>(async (selectedCase) => { await CaseSelected(selectedCase); });
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            
            // May be null when no data was passed; CaseSelected and OnNavigatedFrom both create a
            // fresh instance in that case.
            ChatRoomCreateData = parameters.GetValue<ChatRoomCreateNavigationData>("createchatdata");
        }

        private async Task SearchDaldanexCase(CancellationToken cancellationToken)
        {
            // A new collection replaces the old one and every flag is cleared, so any early return
            // below leaves an empty, idle page.
            MatchingCases = new();
            SearchTooBroad = false;
            ShowNoResultsMessage = false;
            TotalCaseCountNotDisplayed = 0;
            IsBusy = false;

            if(cancellationToken.IsCancellationRequested)
                return;

            // Skips the search when the box still holds the description of the case already
            // associated, so showing the chosen case does not start a search for itself.
            if (SearchQuery is not null && SearchQuery.Equals(ChatRoomCreateData?.AssociatedCase?.Description))
                return;

            IsBusy = true;

            // Only trailing whitespace is trimmed; a null query is passed on as null.
            var response = await _hubApiService.GetMatchingCases(SearchQuery?.TrimEnd());
            var responseData = HandleResponse(response);
            
            // A cancellation that arrived during the request drops the response, and the list
            // stays empty.
            if(cancellationToken.IsCancellationRequested)
                return;

            if (!IsError)
            {
                var daldanexCaseSearchResponseData = responseData?.Data;
                if (daldanexCaseSearchResponseData?.MatchingCases is not null)
                {
                    foreach (var  c in daldanexCaseSearchResponseData.MatchingCases) MatchingCases.Add(c);

                    // Example: 20 cases returned with TotalMatches 57 gives SearchTooBroad true
                    // and TotalCaseCountNotDisplayed 37; when all 57 come back, they become false
                    // and 0.
                    SearchTooBroad = (daldanexCaseSearchResponseData.MatchingCases.Count() != daldanexCaseSearchResponseData.TotalMatches);
                    TotalCaseCountNotDisplayed = daldanexCaseSearchResponseData.TotalMatches - daldanexCaseSearchResponseData.MatchingCases.Count();
                }
                // The no-results message appears only for a query at least
                // AppConstants.MinSearchQueryLength long, so a short or empty query with no
                // matches shows nothing.
                ShowNoResultsMessage = MatchingCases.Count == 0 && SearchQuery is not null && SearchQuery.Length >= AppConstants.MinSearchQueryLength;
            }
            // A refused session (the logout under way) brings no error text, and no dialog.
            else if (ErrorMessages?.FirstOrDefault() is string error)
            {
                await _dialogService.ShowErrorAsync("Error", error, "OK");
            }

            IsBusy = false;
        }

        private async Task CaseSelected(DaldanexCaseData selectedCase)
        {
            // Navigation may have supplied no data; a new instance is built so the selection can
            // still be carried back.
            if (ChatRoomCreateData is null)
            {
                ChatRoomCreateData = new ChatRoomCreateNavigationData()
                {
                    AssociatedCase = new(),
                };
            }
            
            ChatRoomCreateData.AssociatedCase = selectedCase;
            
            ChatRoomCreateData.Contacts?.ForEach(x =>
            {
                x.UserName = x.UserName;
            });
            ChatRoomCreateData.Invitees = ChatRoomCreateData.Invitees?.Select(x => x).ToList();
            
            // Returns to the create-chat page with the updated data, which still holds the
            // contacts and invitees chosen earlier in the flow.
            await AppNavigationService.GoBackAsync<CreateChatPage, ChatRoomCreateNavigationData>(ChatRoomCreateData);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Runs only when the outgoing parameters do not already carry the chat data, so data
            // already placed there is not overwritten.
            if (!parameters.ContainsKey("createchatdata"))
            {
                // An empty search box counts as clearing the association, so leaving with no query
                // removes any previously chosen case.
                if (string.IsNullOrEmpty(SearchQuery))
                {
                    ChatRoomCreateData ??= new ChatRoomCreateNavigationData();
                    ChatRoomCreateData.AssociatedCase = null;
                }

                parameters.Add("createchatdata", ChatRoomCreateData);
            }
        }
    }
}
