/*
 * Edits the members of an existing chat room. PopulateContacts loads the room, its contacts and
 * its invitees from local services. After that, each add or remove first calls the hub API and
 * proceeds only when HandleResponse reports no error. It then updates the local contact,
 * room-contact and invitee stores, and last the base class's collections. Every add and remove
 * reads CurrentRoom.Id, so PopulateContacts must have run first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.DTO.Navigation;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Prism.Navigation;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace brataVik.ViewModels.EditChat
{
    public class RoomDetailContactsPageViewModel : BaseContactEditPageViewModel
    {
        private ChatRoom _currentRoom;
        public ChatRoomNavigationData NavigationData { get; set; }

        public ChatRoom CurrentRoom
        {
            get => _currentRoom;
            set => SetProperty(ref _currentRoom, value);
        }
        
        
        private readonly IChatRoomService _chatRoomService;
        private readonly IContactService _contactService;
        private readonly IChatRoomContactsService _chatRoomContactsService;
        private readonly IChatRoomInviteeService _chatRoomInviteeService;

        public RoomDetailContactsPageViewModel(IChatRoomService chatRoomService,
            IContactService contactService,
            IChatRoomContactsService chatRoomContactsService,
            IChatRoomInviteeService chatRoomInviteeService,
            IDialogService dialogService,
            IHubApiService hubApiService,
            ISecureStorageService secureStorageService,
            IAppNavigationService appNavigationService)
            : base(dialogService, hubApiService, secureStorageService, appNavigationService)
        {
            _chatRoomService = EnsureArg.IsNotNull(chatRoomService, nameof(chatRoomService));
            _contactService = EnsureArg.IsNotNull(contactService, nameof(contactService));
            _chatRoomContactsService = EnsureArg.IsNotNull(chatRoomContactsService, nameof(chatRoomContactsService));
            _chatRoomInviteeService = EnsureArg.IsNotNull(chatRoomInviteeService, nameof(chatRoomInviteeService));
        }


        public async Task PopulateContacts(Guid roomId)
        {
            
            var contactIds = await _chatRoomContactsService.GetContactIdsInChatRoomAsync(roomId);
            var invitees   = await _chatRoomInviteeService.GetInviteesForChatRoomAsync(roomId);

            CurrentRoom = await _chatRoomService.GetAsync(roomId);
            Title       = CurrentRoom.Title;

            // Both lists are cleared before refilling, so calling this again for the same room
            // does not duplicate entries.
            Contacts.Clear();
            // Ids equal to Guid.Empty and ids with no locally stored contact are skipped, so
            // Contacts may hold fewer entries than contactIds.
            foreach (var contactId in contactIds)
            {
                if (contactId != Guid.Empty)
                {
                    var contact = await _contactService.GetAsync(contactId);
                    if (contact is not null)
                    {
                        // Flags the one contact whose id matches the room's CreatedBy value.
                        contact.IsRoomCreator = contact.Id == CurrentRoom.CreatedBy;
                        Contacts.Add(contact);
                    }
                }
            }

            Invitees.Clear();

            foreach (var invitee in invitees) Invitees.Add(invitee);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Read from the "roomdata" navigation parameter, unlike the create-chat pages, which
            // use "createchatdata".
            NavigationData = parameters.GetValue<ChatRoomNavigationData>("roomdata");
        }
        
        protected override async Task AddSelectedContact(Contact contact)
        {
            // A null contact is ignored, with no server call.
            if (contact is null) return;
            
            var response = await HubApiService.AddRegisteredMember(CurrentRoom.Id, contact.Id);
            HandleResponse(response);
            if (!IsError)
            {
                var chatRoomContact = new ChatRoomContacts { ChatRoomId = CurrentRoom.Id, UserId = contact.Id };
                await _chatRoomContactsService.AddAsync(chatRoomContact);

                // The contact is stored locally only when no record with that id exists, so a
                // known contact is not added twice.
                if (await _contactService.GetAsync(contact.Id) is null) await _contactService.AddAsync(contact);

                await base.AddSelectedContact(contact);
            }
            else
            {
                // On a hub error the search matches are replaced with an empty collection and the
                // room's members stay unchanged.
                MatchedContacts = new();
            }
        }

        protected override async Task RemoveSelectedContact(Contact contact)
        {            
            // A registered member is removed by contact id with a null email;
            // RemoveSelectedInvitee uses the reverse pairing.
            var response = await HubApiService.DeleteMember(CurrentRoom.Id, contact.Id, null);
            HandleResponse(response);
            if (!IsError)
            {
                var chatRoomContact = await _chatRoomContactsService.GetAsync(CurrentRoom.Id, contact.Id);
                // The local room-contact link is removed only if one is found.
                if (chatRoomContact is not null) await _chatRoomContactsService.RemoveAsync(chatRoomContact);

                await base.RemoveSelectedContact(contact);
            }
        }

        protected override async Task AddChatRoomInvitee(string invitee)
        {
            // The email from CheckInviteeEmail is sent to the hub as a non-registered member; the
            // argument itself is not used.
            var inviteEmail = await CheckInviteeEmail();
            if (inviteEmail is not null)
            {
                
                var response = await HubApiService.AddNonRegisteredMember(CurrentRoom.Id, inviteEmail);
                HandleResponse(response);
                if (!IsError)
                {
                    var chatRoomInvitee = new ChatRoomInvitee
                        { ChatRoomId = CurrentRoom.Id, EmailAddress = inviteEmail };
                    await _chatRoomInviteeService.AddAsync(chatRoomInvitee);

                    await base.AddChatRoomInvitee(inviteEmail);
                }
            }

            // IsBusy is cleared whether the address was rejected, the hub call failed or the
            // invitee was added.
            IsBusy = false;
        }

        protected override async Task RemoveSelectedInvitee(string invitee)
        {
            var response = await HubApiService.DeleteMember(CurrentRoom.Id, null, invitee);
            HandleResponse(response);
            if (!IsError)
            {
                // The local invitee record is looked up by room id and email before it is removed.
                var toRemove = await _chatRoomInviteeService.GetAsync(CurrentRoom.Id, invitee);
                await _chatRoomInviteeService.Remove(toRemove);

                await base.RemoveSelectedInvitee(invitee);
            }
        }
    }
}
