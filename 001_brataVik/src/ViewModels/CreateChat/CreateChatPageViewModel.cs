/*
 * Backs the create-chat page: it keeps the chat title, chosen contacts and invitees as validated
 * fields and creates the room through the hub service. OnNavigatedTo stores the incoming
 * ChatRoomCreateNavigationData and copies it into the bound fields, and the same object is handed
 * to the case and member pages. The create command validates, sends the data with the title set,
 * stores the room locally under the first returned room id and resets navigation to its messages
 * page. Errors appear only after the first create attempt, tracked by IsValid becoming non-null.
 */
using brataVik.DTO.Hub.Response;
using brataVik.DTO.Navigation;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using brataVik.Validation;
using brataVik.Views.CreateChat;
using brataVik.Views.Messages;
using EnsureThat;
using Microsoft.Extensions.Logging;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Contact = brataVik.Models.Contact;

namespace brataVik.ViewModels.CreateChat
{
    public class CreateChatPageViewModel : BaseViewModel
    {
        private readonly IChatRoomHubService _chatRoomHubService;
        private readonly IDialogService _dialogService;
        private readonly ILogger _logger;

        private ValidatableObject<string> _chatTitle;
        private string _associateCase;
        /// <summary>
        /// Null until the first create attempt, then the result of the latest Validate;
        /// UpdateNewChatDetails uses the null state to avoid showing errors too early.
        /// </summary>
        private bool? _isValid;

        public string AssociateCase
        {
            get => _associateCase;
            set => SetProperty(ref _associateCase, value);
        }

        public ValidatableObject<IList<Contact>> Contacts { get; set; }
        public ValidatableObject<IList<string>> Invitees { get; set; }
        public ValidatableObject<string> ChatTitle
        {
            get => _chatTitle;
            set => SetProperty(ref _chatTitle, value);
        }

        public bool? IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        public ChatRoomCreateNavigationData ChatRoomCreateData { get; set; }

        public Command CreateChatCommand { get; }
        /// <summary>
        /// Each read of these three properties builds a new Command instance.
        /// </summary>
        public Command NavigateToAssociateCaseCommand => new Command(async () => await NavigateToAssociateCase());
        public Command NavigateToChatMembersCommand => new Command(async () => await NavigateToChatMembers());
        public Command ValidateChatTitleCommand => new Command(() => ValidateChatTitle());

        public CreateChatPageViewModel(
             IChatRoomService chatRoomService,
             IContactService contactService,
             IAppNavigationService appNavigationService,
             IChatRoomHubService chatRoomHubService,
             IDialogService dialogService)
            : base(appNavigationService)
        {
            EnsureArg.IsNotNull(chatRoomService, nameof(chatRoomService));
            EnsureArg.IsNotNull(contactService, nameof(contactService));
            _chatRoomHubService = EnsureArg.IsNotNull(chatRoomHubService, nameof(chatRoomHubService));
            _dialogService = EnsureArg.IsNotNull(dialogService, nameof(dialogService));
            _logger = LoggingHelper.Log();
            CreateChatCommand = new Command(async () => await AddRoomAndNavigate());
            _chatTitle = new ValidatableObject<string>();
            Contacts = new ValidatableObject<IList<Contact>>();
            Invitees = new ValidatableObject<IList<string>>();
            // Rules are attached once, after the fields exist; Invitees gets none and is checked
            // by hand in ValidateContactsAndInvitees.
            AddValidations();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Falls back to an empty data object when the parameter is missing, so later reads and
            // the create call have an object to work with.
            ChatRoomCreateData = parameters.GetValue<ChatRoomCreateNavigationData>("createchatdata") ?? new ChatRoomCreateNavigationData();
            UpdateNewChatDetails();
        }

        private async Task AddRoomAndNavigate()
        {
            IsBusy = true;
            // IsValid is assigned before the check, so from here on it has a value and later
            // detail updates re-validate.
            IsValid = Validate();
            if (IsValid.Value)
            {
                ChatRoomCreateData.Title = ChatTitle.Value;
                var response = await _chatRoomHubService.CreateChatRoomInHubAsync(ChatRoomCreateData);
                var responseData = HandleResponse(response);
                if (!IsError)
                {
                    // When the response carries no room, nothing more happens: the page stays and
                    // IsBusy is cleared below.
                    if (responseData.Data?.ChatRooms?.FirstOrDefault() != null)
                    {
                        var roomId = responseData.Data.ChatRooms.First().ChatRoomId;

                        _logger.LogDebug($"Creating chat room with title: '{ChatRoomCreateData.Title}' and id: '{roomId}'");

                        await _chatRoomHubService.StoreChatRoomLocallyAsync(ChatRoomCreateData, responseData.Data.ChatRooms.First().ChatRoomId);
                        // Resets the navigation stack to the rooms page and opens the messages
                        // page for the new room id.
                        await AppNavigationService.ResetStackAndNavigateToAsync<MessagesPage, ChatRoomNavigationData>("RoomsPage", new ChatRoomNavigationData { RoomId = roomId });
                    }
                }
                // Shows only the first error message; a refused session (the logout under way)
                // brings none, and no dialog.
                else if (ErrorMessages?.FirstOrDefault() is string error)
                {
                    await _dialogService.ShowErrorAsync("Error", error,
                        "OK");
                }
            }
            IsBusy = false;
        }

        public void UpdateNewChatDetails()
        {
            // Bound properties are changed on the main thread; the work runs after this method
            // returns, not during it.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                AssociateCase = ChatRoomCreateData?.AssociatedCase?.Description;
                Contacts.Value = ChatRoomCreateData?.Contacts;
                Invitees.Value = ChatRoomCreateData?.Invitees;
                // Re-validates only once a create attempt has set IsValid, so a fresh page shows
                // no errors.
                if (IsValid.HasValue)
                {
                    Validate();
                }
            });
        }

        public bool Validate()
        {
            // Both checks run before the results are combined, unlike a short-circuit &&, so title
            // and contact errors appear together.
            var chatTitleValid = ValidateChatTitle();
            var contactsOrInviteesValid = ValidateContactsAndInvitees();
            return chatTitleValid && contactsOrInviteesValid;
        }

        private void AddValidations()
        {
            _chatTitle.ValidationRules.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Chat Title is required." });
            // Titles are limited to 30 characters, and a whitespace-only title fails the first
            // rule.
            _chatTitle.ValidationRules.Add(new MaxCharacterLengthRule<string>(30) { ValidationMessage = "Chat title must be 30 characters or less." });
            Contacts.ValidationRules.Add(new NotEmptyListRule<IList<Contact>, Contact>() { ValidationMessage = "At least one contact must be added." });
        }

        private bool ValidateChatTitle()
        {
            return _chatTitle.Validate();
        }

        private bool ValidateContactsAndInvitees()
        {
            // Clears an earlier contact error first, so adding invitees removes it. With no
            // contacts and one invitee the result is true and Contacts stays valid; with neither,
            // Contacts.Validate records its message and the result is false.
            Contacts.IsValid = true;
            var hasContacts = Contacts.Value != null && Contacts.Value.Any();
            var hasInvitees = Invitees.Value != null && Invitees.Value.Any();
            if (!hasInvitees)
            {
                Contacts.Validate();
            }
            return hasContacts || hasInvitees;
        }

        private async Task NavigateToAssociateCase()
        {
            await AppNavigationService.NavigateToAsync<AssociateCasePage, ChatRoomCreateNavigationData>(ChatRoomCreateData);
        }

        private async Task NavigateToChatMembers()
        {
            await AppNavigationService.NavigateToAsync<CreateChatContactsPage, ChatRoomCreateNavigationData>(ChatRoomCreateData);
        }
    }
}
