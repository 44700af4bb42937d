/*
 * Shows the details of a chat room from locally stored data. PopulateChatRoomDetails loads the
 * contacts, the invitee emails, the room and, when the room has one, its associated case, and then
 * sets the page title. Two commands open the title-edit and contacts-edit pages, passing only the
 * room id. Both therefore need CurrentRoom to be loaded before they run.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using EnsureThat;
using brataVik.DTO.Navigation;
using brataVik.Models;
using brataVik.Services.Interfaces;
using brataVik.Views.CreateChat;
using brataVik.Views.EditChat;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Contact = brataVik.Models.Contact;

namespace brataVik.ViewModels.EditChat
{
    public class RoomDetailPageViewModel : BaseViewModel
    {
        private readonly IChatRoomService _chatRoomService;
        private readonly IContactService _contactService;
        private readonly IChatRoomContactsService _chatRoomContactsService;
        private readonly IChatRoomInviteeService _chatRoomInviteeService;
        private readonly IAssociatedCaseService _associatedCaseService;

        public ObservableCollection<Contact> Contacts { get; set; }
        public ObservableCollection<string> Invitees { get; set; }
        public ChatRoomNavigationData NavigationData { get; set; }

        private ChatRoom _currentRoom;
        private AssociatedCase _currentAssociatedCase;
        private bool _isAssociatedCaseVisible;

        public ChatRoom CurrentRoom
        {
            get => _currentRoom;
            set => SetProperty(ref _currentRoom, value);
        }

        public AssociatedCase CurrentAssociatedCase
        {
            get => _currentAssociatedCase;
            set => SetProperty(ref _currentAssociatedCase, value);
        }

        public bool IsAssociatedCaseVisible
        {
            get => _isAssociatedCaseVisible;
            set => SetProperty(ref _isAssociatedCaseVisible, value);
        }

        public ICommand EditTitleCommand { get; }
        public ICommand EditContactsCommand { get; }

        public RoomDetailPageViewModel(
            IChatRoomService chatRoomService,
            IContactService contactService,
            IChatRoomContactsService chatRoomContactsService,
            IChatRoomInviteeService chatRoomInviteeService,
            IAppNavigationService appNavigationService,
            IAssociatedCaseService associatedCaseService)
            : base(appNavigationService)
        {
            _chatRoomService = EnsureArg.IsNotNull(chatRoomService, nameof(chatRoomService));
            _contactService = EnsureArg.IsNotNull(contactService, nameof(contactService));
            _chatRoomContactsService = EnsureArg.IsNotNull(chatRoomContactsService, nameof(chatRoomContactsService));
            _chatRoomInviteeService = EnsureArg.IsNotNull(chatRoomInviteeService, nameof(chatRoomInviteeService));
            _associatedCaseService = EnsureArg.IsNotNull(associatedCaseService, nameof(associatedCaseService));

            Contacts = new ObservableCollection<Contact>();
            Invitees = new ObservableCollection<string>();

            EditTitleCommand = new Command(async () =>
            {
                // CurrentRoom is read when the command runs, so it must already have been set by
                // PopulateChatRoomDetails.
                await AppNavigationService.NavigateToAsync<ChatRoomTitleEditPage, ChatRoomNavigationData>(new(){RoomId = CurrentRoom.Id});
            });
            
            EditContactsCommand = new Command(async () =>
            {
                await AppNavigationService.NavigateToAsync<RoomDetailContactsPage, ChatRoomNavigationData>(new(){RoomId = CurrentRoom.Id});
            });
        }
        
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            NavigationData = parameters.GetValue<ChatRoomNavigationData>("roomdata");
        }
        

        public async Task PopulateChatRoomDetails(Guid roomId)
        {
            var contactIds = await _chatRoomContactsService.GetContactIdsInChatRoomAsync(roomId);

            // The collections are cleared and refilled in place rather than replaced, so existing
            // bindings keep the same instances.
            Contacts.Clear();
            foreach (var contactId in contactIds)
            {
                // Empty ids and ids with no stored contact are skipped, so Contacts may hold fewer
                // entries than contactIds.
                if (contactId != Guid.Empty)
                {
                    var contact = await _contactService.GetAsync(contactId);
                    if (contact is not null)
                    {
                        Contacts.Add(contact);
                    }
                }
            }

            var invitees = await _chatRoomInviteeService.GetInviteesForChatRoomAsync(roomId);
            Invitees.Clear();

            foreach (var invitee in invitees) Invitees.Add(invitee);

            // The room is loaded after the member lists, and its AssociatedCaseId decides whether
            // a case is fetched.
            CurrentRoom = await _chatRoomService.GetAsync(roomId);

            // When the room has no case id, CurrentAssociatedCase keeps its previous value and
            // only IsAssociatedCaseVisible changes, to false.
            if (CurrentRoom.AssociatedCaseId is not null)
            {
                // The room's AssociatedCaseId is used as the referral id for the lookup.
                var associatedCase = await _associatedCaseService.GetByReferralIdAsync(CurrentRoom.AssociatedCaseId.Value);
                CurrentAssociatedCase = associatedCase;
            }
            IsAssociatedCaseVisible = CurrentRoom.AssociatedCaseId is not null;
            // The page title comes from the loaded room, so it reflects any title stored locally
            // for it.
            Title                   = CurrentRoom.Title;
        }
    }
}
