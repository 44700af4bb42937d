/*
 * Drives the chat room list and its search. ReloadChatRoomsFromLocal reads rooms for the target
 * host from local storage, sorts them, and replaces the bound collection only when order or shown
 * fields differ. OnAppearing reloads locally, then StartPageRefresh resets the static hub token
 * sources, subscribes to the hub's refresh event and starts unawaited server refreshes of rooms
 * and users. Each raised event reloads from local storage. OnDisappearing and Destroy call
 * StopPageRefresh, which resets the tokens, unsubscribes and hides search results. Search merges
 * matches by room title, member name, invitee email and associated case into MatchingChatRooms.
 */
using EnsureThat;
using brataVik.DTO.Navigation;
using brataVik.Models;
using brataVik.Services;
using brataVik.Services.Interfaces;
using brataVik.Views.CreateChat;
using brataVik.Views.Messages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace brataVik.ViewModels
{
	public class RoomsPageViewModel : BaseViewModel
	{
		private readonly IUserHubService _userHubService;
		private readonly IChatRoomHubService _chatRoomHubService;
		private readonly IChatRoomService _chatRoomService;
		private ObservableCollection<ChatRoom> _chatRooms;
		private ChatRoomSearchResult _selectedChatRoom;
		private bool _showNoChatRoomsMessage;
		private bool _isRefreshing;
		private bool _isSearchResultVisible;
		private string _searchQuery;
		private ObservableCollection<ChatRoomSearchResult> _matchingChatRooms;

		public RoomsPageViewModel(
			IChatRoomService chatRoomService,
			IChatRoomHubService chatRoomHubService,
			IUserHubService userHubService,
			IAppNavigationService appNavigationService) : base(appNavigationService)
		{
			_userHubService = EnsureArg.IsNotNull(userHubService, nameof(userHubService));
			_chatRoomHubService = EnsureArg.IsNotNull(chatRoomHubService, nameof(chatRoomHubService));
			_chatRoomService = EnsureArg.IsNotNull(chatRoomService, nameof(chatRoomService));

			CreateNewChatCommand = new Command(async () => await AppNavigationService.NavigateToAsync<CreateChatPage>());
			RefreshCommand = new Command(async () => await ExecuteRefreshCommandAsync());
			// Selecting a listed room navigates straight to its messages by the room's Id.
			NavigateToMessagesPageCommand = new Command<ChatRoom>(async chatRoom => await ChatRoomSelected(chatRoom.Id));
			SearchChatRoomsCommand = new Command<CancellationToken>(async cancellationToken => await SearchChatRooms(cancellationToken));
			// The "No results" entry carries no room id and opens nothing.
			SelectChatRoomCommand = new Command(async () =>
			{
				if (SelectedChatRoom.ChatRoomId != Guid.Empty)
					await ChatRoomSelected(SelectedChatRoom.ChatRoomId);
			});
			Title = "Messages";
		}

		public ICommand NavigateToMessagesPageCommand { get; }

		public ICommand CreateNewChatCommand { get; }

		public ICommand RefreshCommand { get; }

		/// <summary>
		/// This command is assigned from outside the view model; when it is null, the reload simply
		/// skips scrolling.
		/// </summary>
		public Command ScrollUpCommand { get; set; }

		public ICommand SearchChatRoomsCommand { get; }

		public ICommand SelectChatRoomCommand { get; }

		public bool ShowNoChatRoomsMessage
		{
			get => _showNoChatRoomsMessage;
			set => SetProperty(ref _showNoChatRoomsMessage, value);
		}

		public bool IsRefreshing
		{
			get => _isRefreshing;
			set => SetProperty(ref _isRefreshing, value);
		}

		public ObservableCollection<ChatRoom> ChatRooms
		{
			// The getter creates an empty collection on first use, so callers never see null.
			get => _chatRooms ?? (_chatRooms = new ObservableCollection<ChatRoom>());
			set => SetProperty(ref _chatRooms, value, nameof(ChatRooms));
		}

		public ObservableCollection<ChatRoomSearchResult> MatchingChatRooms
		{
			get => _matchingChatRooms ?? (_matchingChatRooms = new ObservableCollection<ChatRoomSearchResult>());
			set => SetProperty(ref _matchingChatRooms, value, nameof(MatchingChatRooms));
		}

		public string SearchQuery
		{
			get => _searchQuery;
			set => SetProperty(ref _searchQuery, value, nameof(SearchQuery));
		}

		public bool IsSearchResultVisible
		{
			get => _isSearchResultVisible;
			set => SetProperty(ref _isSearchResultVisible, value);
		}

		public ChatRoomSearchResult SelectedChatRoom
		{
			get => _selectedChatRoom;
			set => SetProperty(ref _selectedChatRoom, value);
		}

		/// <summary>
		/// Clearing first empties ChatRooms, so the reload always sees a count difference and
		/// replaces the collection. IsRefreshing is then reset to end the refresh state.
		/// </summary>
		public async Task ExecuteRefreshCommandAsync()
		{
			await MainThread.InvokeOnMainThreadAsync(() => ChatRooms.Clear());
			await ReloadChatRoomsFromLocal();
			IsRefreshing = false;
		}

		public void StartRefreshChatRoomsFromServer()
		{
			// fire and forget

			try
			{
				// The hub refresh runs on a background task that is not awaited. Its token comes
				// from the static source that StartPageRefresh and StopPageRefresh reset.
				Task.Run(() => _chatRoomHubService.RefreshChatRooms(ChatRoomHubService.CancellationTokenSource.Token)).ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
			}
		}

		public void RegisterEvents()
		{
			// StopPageRefresh removes this handler again through UnregisterEvents.
			_chatRoomHubService.RefreshChatRoomPageEvent += OnRefreshChatRoomPage;
		}

		public void StartRefreshUsersFromServer()
		{
			try
			{
				Task.Run(() => _userHubService.RefreshUsers(UserHubService.CancellationTokenSource.Token)).ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{

			}
		}

		public void UnregisterEvents()
		{
			_chatRoomHubService.RefreshChatRoomPageEvent -= OnRefreshChatRoomPage;
		}

		/// <summary>
		/// The handler is async void because event handlers must return void; each raised event
		/// triggers a full local reload.
		/// </summary>
		public async void OnRefreshChatRoomPage(object sender, EventArgs e)
		{
			await ReloadChatRoomsFromLocal();
		}

		public async Task ReloadChatRoomsFromLocal()
		{
			var localChatRooms = await _chatRoomService.GetAllForTargetHostAsync();

			if (localChatRooms.Any())
			{
				// Rooms with unread messages come first, then newest server message, then higher
				// unread count, then oldest creation time, then title. For example, an unread room
				// with a latest message at 10:00 sorts above a read room at 11:00.
				var sortedLocalChatRooms = localChatRooms
				.OrderByDescending(c => c.HasUnreadMessages)
				.ThenByDescending(c => c.ServerLatestMessageCreatedOn)
				.ThenByDescending(c => c.UnreadMessageCount)
					.ThenBy(c => c.CreatedOnUtc)
					.ThenBy(c => c.Title)
					.ToList();

				// Rooms are compared by position on Id, Title, HasUnreadMessages and
				// UnreadMessageCount. A change in any other field that leaves the order unchanged
				// does not replace the list.
				var dataChanged = false;
				if (sortedLocalChatRooms.Count != ChatRooms.Count)
				{
					dataChanged = true;
				}
				else
				{
					for (var i = 0; i < ChatRooms.Count; i++)
					{
						if (ChatRooms[i].Id != sortedLocalChatRooms[i].Id || ChatRooms[i].Title != sortedLocalChatRooms[i].Title
																		|| ChatRooms[i].HasUnreadMessages != sortedLocalChatRooms[i].HasUnreadMessages || ChatRooms[i].UnreadMessageCount != sortedLocalChatRooms[i].UnreadMessageCount)
						{
							dataChanged = true;
							break;
						}
					}
				}

				if (ChatRooms.Count == 0 || dataChanged)
				{
					// A whole new collection is assigned instead of editing in place, so the view
					// gets a single property change. It is assigned on the main thread because the
					// view binds to it.
					await MainThread.InvokeOnMainThreadAsync(() => { ChatRooms = new ObservableCollection<ChatRoom>(sortedLocalChatRooms); });

					// The list is scrolled to the top only after a replacement, so an unchanged
					// reload keeps the scroll position.
					ScrollUpCommand?.Execute(null);
				}

				ShowNoChatRoomsMessage = false;
			}
			else
			{
				await MainThread.InvokeOnMainThreadAsync(() => { ChatRooms.Clear(); });

				// An empty store clears the list and shows the empty-state message.
				ShowNoChatRoomsMessage = true;
			}
		}

		public override void Destroy()
		{
			base.Destroy();
			StopPageRefresh();
		}

		public override void OnDisappearing()
		{
			base.OnDisappearing();
			StopPageRefresh();
		}

		public override async void OnAppearing()
		{
			base.OnAppearing();
			// Stored rooms are shown before the server refresh starts, and later hub events reload
			// the list again.
			await ReloadChatRoomsFromLocal();
			StartPageRefresh();
		}

		public void StopPageRefresh()
		{
			// Both hub token sources are static and shared with the background refresh tasks
			// started in StartPageRefresh.
			ChatRoomHubService.ResetCancellationToken();
			UserHubService.ResetCancellationToken();
			UnregisterEvents();
			IsSearchResultVisible = false;
		}

		public void StartPageRefresh()
		{
			ChatRoomHubService.ResetCancellationToken();
			UserHubService.ResetCancellationToken();
			RegisterEvents();
			StartRefreshChatRoomsFromServer();
			StartRefreshUsersFromServer();
			// Each appearance starts with no search query.
			SearchQuery = null;
		}

		private async Task SearchChatRooms(CancellationToken cancellationToken)
		{
			// Visibility follows the query before any other check, so clearing the query hides
			// results even when this search is cancelled. A one-letter query sets visibility but
			// keeps the previous results.
			IsSearchResultVisible = !string.IsNullOrWhiteSpace(SearchQuery);

			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			// The length check runs before trimming, so " a" passes and is then searched as "a".
			if (string.IsNullOrWhiteSpace(SearchQuery) || SearchQuery.Length < 2)
			{
				return;
			}

			// The collection is replaced before the lookups, so the list stays empty while the
			// search runs.
			MatchingChatRooms = new ObservableCollection<ChatRoomSearchResult>();
			SearchQuery = SearchQuery.Trim();
			// Results are not de-duplicated: a room matched both by title and by a member's name
			// appears once for each match.
			var searchResult = (await SearchForMatchingChatRooms(SearchQuery)).ToList();

			var contacts = await SearchForMatchingContacts(SearchQuery);
			searchResult.AddRange(contacts);

			var invitees = await SearchForMatchingInvitees(SearchQuery);
			searchResult.AddRange(invitees);

			var associatedCases = await SearchForMatchingAssociatedCases(SearchQuery);
			searchResult.AddRange(associatedCases);

			// A newer search has started meanwhile and owns the results.
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			if (searchResult.Any())
			{
				// Each result is stamped with the trimmed query used to find it.
				searchResult.ForEach(x => x.SearchQuery = SearchQuery);
				searchResult.ForEach(x => MatchingChatRooms.Add(x));
			}
			else
			{
				// This entry leaves ChatRoomId at Guid.Empty, which SelectChatRoomCommand treats
				// as "open nothing".
				MatchingChatRooms.Add(new ChatRoomSearchResult { Title = "No results for \"" + SearchQuery + "\"" });
			}
		}

		private async Task<IEnumerable<ChatRoomSearchResult>> SearchForMatchingChatRooms(
			string chatRoomTitle)
		{
			return (await _chatRoomService.SearchByTitle(chatRoomTitle)).Select(chatRoom =>
				new ChatRoomSearchResult { Title = chatRoom.Title, ChatRoomId = chatRoom.Id });
		}

		private async Task<IEnumerable<ChatRoomSearchResult>> SearchForMatchingContacts(
			string name)
		{
			var result = new List<ChatRoomSearchResult>();

			var contactService = GetService.Resolve<IContactService>();
			var chatRoomContactsService = GetService.Resolve<IChatRoomContactsService>();

			// need all chatroomids to filter by the target host
			var allRoomIdsForTargetHost = (await _chatRoomService.GetAllIdsForTargetHostAsync()).AsQueryable();

			// A contact in several host rooms is added once per room, so the id list can repeat.
			var contactIds = new List<Guid>();
			foreach (var roomId in allRoomIdsForTargetHost)
			{
				contactIds.AddRange(await chatRoomContactsService.GetContactIdsInChatRoomAsync(roomId));
			}

			var matchedContacts = await contactService.SearchByNameAsync(name, contactIds);

			foreach (var matchedContact in matchedContacts)
			{
				// The first name that contains the query, ignoring case, becomes the display text.
				// When both the full name and the user name match, the full name wins because it
				// is checked first.
				var matchedContactNames = new List<string>
				{
					matchedContact.FirstName + " " + matchedContact.LastName, matchedContact.UserName
				};

				// Only rooms among the target host's ids are returned for the contact.
				var chatRoomIds = (await chatRoomContactsService.GetChatRoomIdsByContactIdAsync(matchedContact.Id, allRoomIdsForTargetHost));
				foreach (var chatRoomId in chatRoomIds)
				{
					var chatRoom = await _chatRoomService.GetAsync(chatRoomId);
					result.Add(new ChatRoomSearchResult
					{
						Title = chatRoom.Title,
						ChatRoomId = chatRoom.Id,
						SearchResultDisplay = matchedContactNames.FirstOrDefault(matchedName =>
							matchedName.Contains(name, StringComparison.OrdinalIgnoreCase))
					});
				}
			}

			return result;
		}

		private async Task<IEnumerable<ChatRoomSearchResult>> SearchForMatchingInvitees(
			string emailAddress)
		{
			var result = new List<ChatRoomSearchResult>();
			var chatRoomInviteeService = GetService.Resolve<IChatRoomInviteeService>();
			var roomIds = (await _chatRoomService.GetAllIdsForTargetHostAsync()).AsQueryable();

			var invitees =
				await chatRoomInviteeService.SearchByEmailAddressAsync(emailAddress, roomIds);
			foreach (var invitee in invitees)
			{
				result.Add(new ChatRoomSearchResult
				{
					Title = (await _chatRoomService.GetAsync(invitee.ChatRoomId))?.Title,
					ChatRoomId = invitee.ChatRoomId,
					SearchResultDisplay = invitee.EmailAddress
				});
			}

			return result;
		}

		private async Task<IEnumerable<ChatRoomSearchResult>> SearchForMatchingAssociatedCases(
			string caseDetail)
		{
			var result = new List<ChatRoomSearchResult>();
			var associatedCaseService = GetService.Resolve<IAssociatedCaseService>();

			var associatedCases = await associatedCaseService.SearchAsync(caseDetail);
			foreach (var associatedCase in associatedCases)
			{
				// Rooms are looked up by the case's ReferralId, while the display text is chosen
				// from CaseId, UnosId and DonorId.
				var rooms = await _chatRoomService.GetAllByAssociatedCaseId(associatedCase.ReferralId);
				if (rooms.Any())
				{
					result.AddRange(rooms.Select(room => new
					{
						room = room,
						associatedIdSet = new List<string>
												   {
													   associatedCase.CaseId, associatedCase.UnosId, associatedCase.DonorId
												   }
					}).Select(c => new ChatRoomSearchResult
					{
						Title = c.room.Title,
						ChatRoomId = c.room.Id,
						SearchResultDisplay = c.associatedIdSet.FirstOrDefault(id =>
							id != null && id.Contains(caseDetail, StringComparison.OrdinalIgnoreCase))
					}));
				}
			}

			return result;
		}

		private async Task ChatRoomSelected(Guid selectedChatRoomId)
		{
			// The room id is passed to MessagesPage as navigation data.
			await AppNavigationService.NavigateToAsync<MessagesPage, ChatRoomNavigationData>(new ChatRoomNavigationData
			{
				RoomId = selectedChatRoomId
			});
		}
	}
}
