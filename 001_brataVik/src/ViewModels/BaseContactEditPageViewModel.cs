/*
 * Shared base for pages that build a list of chat participants. Existing users found through a hub
 * search go into Contacts, and email addresses of people not found go into Invitees.
 * SearchContacts queries the hub with SearchQuery, and AddSearchResults turns the returned users
 * into MatchedContacts, leaving out anyone already in Contacts. Adding a contact clears the
 * search, and removing a contact or invitee re-runs it, so the match list keeps up with Contacts.
 * CheckInviteeEmail decides whether the typed text can become an invitee and returns the address
 * or null. Derived classes may override the add and remove steps.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using EnsureThat;
using brataVik.Constants;
using brataVik.DTO.Hub.Response;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Xamarin.Forms;

namespace brataVik.ViewModels
{
    public abstract class BaseContactEditPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Protected so derived page view models can show dialogs, call the hub and read stored
        /// credentials themselves.
        /// </summary>
        protected readonly IDialogService DialogService;
        protected readonly IHubApiService HubApiService;
        protected readonly ISecureStorageService SecureStorageService;
        private string _searchQuery;
        private bool _showNoSearchResultsMessage;
        private ObservableCollection<Contact> _matchedContacts;

        public string SearchQuery
        {
            get => _searchQuery;
            set => SetProperty(ref _searchQuery, value);
        }

        public bool ShowNoSearchResultsMessage
        {
            get => _showNoSearchResultsMessage;
            set => SetProperty(ref _showNoSearchResultsMessage, value);
        }

        public ObservableCollection<Contact> MatchedContacts
        {
            get => _matchedContacts;
            set => SetProperty(ref _matchedContacts, value);
        }

        /// <summary>
        /// Newest first: additions are inserted at index 0.
        /// </summary>
        public ObservableCollection<Contact> Contacts { get; set; }

        public ObservableCollection<string> Invitees { get; set; }

        public ICommand SearchContactsCommand { get; }

        public ICommand AddSelectedContactCommand { get; }

        public ICommand RemoveSelectedContactCommand { get; }

        public ICommand AddChatRoomInviteeCommand { get; }

        public ICommand RemoveSelectedInviteeCommand { get; }

        protected BaseContactEditPageViewModel(
            IDialogService dialogService,
            IHubApiService hubApiService,
            ISecureStorageService secureStorageService,
            IAppNavigationService appNavigationService)
            : base(appNavigationService)
        {
            DialogService = EnsureArg.IsNotNull(dialogService, nameof(dialogService));
            HubApiService = EnsureArg.IsNotNull(hubApiService, nameof(hubApiService));
            SecureStorageService = EnsureArg.IsNotNull(secureStorageService, nameof(secureStorageService));
            MatchedContacts = new ObservableCollection<Contact>();
            Contacts = new ObservableCollection<Contact>();
            Invitees = new ObservableCollection<string>();

            // The search command expects a CancellationToken as its parameter; the remove methods
            // re-run it with CancellationToken.None.
            SearchContactsCommand = new Command<CancellationToken>(async (CancellationToken cancellationToken) => await SearchContacts(cancellationToken));
            AddSelectedContactCommand = new Command<Contact>(async (Contact contact) => await AddSelectedContact(contact));
            RemoveSelectedContactCommand = new Command<Contact>(async (Contact contact) => await RemoveSelectedContact(contact));
            AddChatRoomInviteeCommand = new Command<string>(async (string invitee) => await AddChatRoomInvitee(invitee));
            RemoveSelectedInviteeCommand = new Command<string>((string invitee) => RemoveSelectedInvitee(invitee));
        }

        /// <summary>
        /// The token is checked before and after the hub call, so a cancelled search never replaces
        /// the match list. SearchQuery must be non-null here because TrimEnd is called on it.
        /// HandleResponse sets IsError, which AddSearchResults then checks.
        /// </summary>
        private async Task SearchContacts(CancellationToken cancellationToken)
        {
            IsBusy = true;

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            ApiResponseData<UserSearchResponseData> response = HandleResponse(await HubApiService.GetMatchingContacts(SearchQuery.TrimEnd()));
            
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            AddSearchResults(response?.Data?.MatchingUsers, true);

            IsBusy = false;
        }

        protected void AddSearchResults(System.Collections.Generic.IEnumerable<UserData> users, bool setShowNoSearchResultsMessage = false)
        {
            if (IsError)
            {
                return;
            }

            // For example, if Contacts holds Id 7 and the hub returns UserIds 7 and 9, only 9
            // becomes a match. A null user list gives null results and an empty match list.
            var results = users?.Where(x => Contacts.All(y => y.Id != x.UserId)).ToList();

            // A new collection is assigned instead of clearing the old one, so the binding
            // receives a property change for MatchedContacts itself.
            MatchedContacts = new ObservableCollection<Contact>();

            if (results != null)
            {
                foreach (UserData result in results)
                {
                    MatchedContacts.Add(new Contact
                    {
                        Id = result.UserId,
                        FirstName = result.FirstName,
                        LastName = result.LastName,
                        UserName = result.EmailAddress
                    });
                }
            }

            if (setShowNoSearchResultsMessage)
            {
                // For a query shorter than AppConstants.MinSearchQueryLength, the no-results
                // message stays hidden even when nothing matched.
                ShowNoSearchResultsMessage = SearchQuery != null && SearchQuery.Length >= AppConstants.MinSearchQueryLength && (results == null || !results.Any());
            }
        }

        /// <summary>
        /// Clearing the query and the matches after an add closes the search results.
        /// </summary>
        protected virtual Task AddSelectedContact(Contact contact)
        {
            Contacts.Insert(0, contact);

            SearchQuery = string.Empty;
            MatchedContacts = new ObservableCollection<Contact>();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Re-running the search lets a removed contact show up again among the matches, because
        /// AddSearchResults excludes only users still in Contacts.
        /// </summary>
        protected virtual Task RemoveSelectedContact(Contact contact)
        {
            Contacts.Remove(contact);

            if (!string.IsNullOrEmpty(SearchQuery))
            {
                SearchContactsCommand.Execute(CancellationToken.None);
            }

            return Task.CompletedTask;
        }

        protected virtual Task RemoveSelectedInvitee(string invitee)
        {
            Invitees.Remove(invitee);
            
            if (!string.IsNullOrEmpty(SearchQuery))
            {
                SearchContactsCommand.Execute(CancellationToken.None);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// A null argument falls back to the typed query, so the command can be executed without a
        /// parameter.
        /// </summary>
        protected virtual Task AddChatRoomInvitee(string invitee)
        {
            Invitees.Insert(0, invitee ?? SearchQuery);
            
            SearchQuery = string.Empty;
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns the trimmed query as an address fit for inviting, or null when it should not be
        /// added. Matching registered users, a hub error, duplicates, a bad email format or a
        /// rejected domain each return null.
        /// </summary>
        protected async Task<string> CheckInviteeEmail()
        {
            IsBusy = true;
            ShowNoSearchResultsMessage = false;

            var emailAddress = SearchQuery.TrimEnd();

            // This check uses ==, so it is case-sensitive, unlike the duplicate checks further
            // down.
            if (MatchedContacts.Any(x => x.UserName == emailAddress))
            {
                IsBusy = false;
                return null;
            }

            ApiResponseData<UserSearchResponseData> response = HandleResponse(await HubApiService.GetMatchingContacts(SearchQuery.TrimEnd()));

            // Called without the flag, so this lookup never shows the no-results message.
            AddSearchResults(response?.Data?.MatchingUsers);

            if (MatchedContacts.Any(x => x.UserName == emailAddress) || IsError)
            {
                IsBusy = false;
                return null;
            }

            var currentUserName = await SecureStorageService.Get(AppConstants.SecureStorage.Username);
            // The duplicate checks ignore case and cover existing invitees, existing contacts, and
            // the signed-in user's own stored username.
            if (Invitees.Any(x => x.Equals(emailAddress, StringComparison.OrdinalIgnoreCase)) ||
                Contacts.Any(x => x.UserName.Equals(emailAddress, StringComparison.OrdinalIgnoreCase)) ||
                currentUserName.Equals(emailAddress, StringComparison.OrdinalIgnoreCase))
            {
                await DialogService.ShowErrorAsync("Unable to Add Contact", "Contact has already been added to chat.", "OK");
                
                return null;
            }

            if (!emailAddress.IsValidEmailAddress())
            {
                await DialogService.ShowErrorAsync("Unable to Add Contact", "The contact information added is not in the correct email format.", "OK");
                
                return null;
            }

            // check that the email domain is allowed
            HandleResponse(await HubApiService.ValidateEmailDomain(emailAddress));

            // ValidateEmailDomain reports through HandleResponse, so its outcome is read from
            // IsError.
            return !IsError ? emailAddress : null;
        }
    }
}
