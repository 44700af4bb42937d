/*
 * Builds what the messages page shows for one room by reading from the room, message, member,
 * invitee, contact and command services. Stored messages and newer messages both pass through
 * AddSenders, which attaches each sender's contact and marks the logged-in user's own messages.
 * Fetching users hands only member ids to the hub service, which asks for those with no local
 * contact. Apart from the injected services, no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Models;
using brataVik.Services.Interfaces;

namespace brataVik.Services
{
    /// <summary>
    /// Gathers for the messages page what the room, message, member, contact and command services
    /// hold, and fills in who sent each message.
    /// </summary>
    public class MessagesPageService : IMessagesPageService
    {
        private readonly IChatRoomService _chatRoomService;
        private readonly IChatMessageService _chatMessageService;
        private readonly IChatRoomContactsService _chatRoomContactsService;
        private readonly IChatRoomInviteeService _chatRoomInviteeService;
        private readonly IChatCommandService _chatCommandService;
        private readonly IContactService _contactService;
        private readonly IUserHubService _userHubService;
        private readonly IAuthenticationService _authenticationService;

        /// <summary>
        /// EnsureArg throws on any null dependency, so every field is non-null and the methods
        /// below use them without checks.
        /// </summary>
        public MessagesPageService(IChatRoomService chatRoomService,
            IChatMessageService chatMessageService,
            IChatRoomContactsService chatRoomContactsService,
            IChatRoomInviteeService chatRoomInviteeService,
            IChatCommandService chatCommandService,
            IContactService contactService,
            IUserHubService userHubService,
            IAuthenticationService authenticationService)
        {
            _chatRoomService = EnsureArg.IsNotNull(chatRoomService, nameof(chatRoomService));
            _chatMessageService = EnsureArg.IsNotNull(chatMessageService, nameof(chatMessageService));
            _chatRoomContactsService = EnsureArg.IsNotNull(chatRoomContactsService, nameof(chatRoomContactsService));
            _chatRoomInviteeService = EnsureArg.IsNotNull(chatRoomInviteeService, nameof(chatRoomInviteeService));
            _chatCommandService = EnsureArg.IsNotNull(chatCommandService, nameof(chatCommandService));
            _contactService = EnsureArg.IsNotNull(contactService, nameof(contactService));
            _userHubService = EnsureArg.IsNotNull(userHubService, nameof(userHubService));
            _authenticationService = EnsureArg.IsNotNull(authenticationService, nameof(authenticationService));
        }

        public async Task FetchChatRoomUsers(Guid roomId)
        {
            // Only members without a local contact are asked of the hub.
            var userIds = await _chatRoomContactsService.GetContactIdsInChatRoomAsync(roomId);
            await _userHubService.GetUsersIfNotExistInLocal(userIds);
        }

        /// <summary>
        /// The two counts are awaited one after the other and added; for example, 3 registered
        /// members and 2 pending invitees give 5.
        /// </summary>
        public async Task<int> GetMemberCountAsync(Guid roomId)
        {
            // Invitees who have not registered yet count as members too.
            return await _chatRoomContactsService.GetCountForChatRoomAsync(roomId) +
                   await _chatRoomInviteeService.GetCountForChatRoomAsync(roomId);
        }

        public async Task<ChatRoom> GetChatRoomAsync(Guid roomId)
        {
            return await _chatRoomService.GetAsync(roomId);
        }

        public async Task<IEnumerable<ChatMessage>> GetMessagesFromLocalAsync(Guid roomId)
        {
            var messages = await _chatMessageService.GetAsync(roomId);

            return await AddSenders(messages);
        }

        public async Task<IEnumerable<ChatMessage>> GetNewMessagesAsync(Guid roomId, Guid? latestMessageId)
        {
            // An id that was never stored (a placeholder whose send failed) orders nowhere, so the
            // whole room is read; the page skips the messages it shows already.
            if (latestMessageId.HasValue && (await _chatMessageService.GetAsync(roomId)).All(x => x.Id != latestMessageId.Value))
            {
                latestMessageId = null;
            }

            // The result is sorted oldest first by CreatedOnUtc, whatever order the service
            // returns, before the senders are filled in.
            var messages = (await _chatMessageService.GetMessagesLaterThanAsync(roomId, latestMessageId))
                .OrderBy(x => x.CreatedOnUtc)
                .ToList();

            return await AddSenders(messages);
        }

        public async Task<ChatMessage> GetInProgressMessageAsync(Guid roomId, string text)
        {
            // Guid.Empty is rejected with an exception, so a draft is never built for no room.
            EnsureArg.IsNotDefault(roomId, nameof(roomId));

            var userId = await _authenticationService.GetLoggedInUserId();
            // The draft is only built in memory, not stored; its sender contact is looked up for
            // the logged-in user, and its flags mark it as the current user's message still being
            // sent.
            var message = new ChatMessage
            {
                ChatRoomId = roomId,
                UserId = userId,
                Content = text,
                CreatedOnUtc = DateTime.UtcNow,
                Contact = await _contactService.GetAsync(userId),
                IsSentByCurrentUser = true,
                IsSendInProgress = true
            };

            // A text naming a known command ("/name") is sent as that command.
            var chatCommand = string.IsNullOrEmpty(text) ? null : await _chatCommandService.GetChatCommandAsync(text.Trim());
            if (chatCommand != null)
            {
                message.CommandId = chatCommand.Id;
                message.IsInProgressDaldanexCommandRequest = true;
            }

            return message;
        }

        public async Task<string> GetChatCommandTextAsync(Guid chatCommandId)
        {
            // The null-conditional returns null when no command has this id.
            return (await _chatCommandService.GetCommandByIdAsync(chatCommandId))?.Command;
        }

        /// <summary>
        /// The input is copied to a list once, so the returned items are the same objects whose
        /// Contact and IsSentByCurrentUser were set. The dictionary caches lookups per user, so 10
        /// messages from 2 users cost 2 contact reads, and a null contact is cached too, so a
        /// missing contact is not asked for again.
        /// </summary>
        private async Task<IEnumerable<ChatMessage>> AddSenders(IEnumerable<ChatMessage> messages)
        {
            var loggedInUserId = await _authenticationService.GetLoggedInUserId();
            var contacts = new Dictionary<Guid, Contact>();
            var result = messages.ToList();

            foreach (var message in result)
            {
                // A message with no user is from the system and keeps no contact.
                if (!message.UserId.HasValue)
                {
                    continue;
                }

                var userId = message.UserId.Value;
                if (!contacts.TryGetValue(userId, out var contact))
                {
                    contact = await _contactService.GetAsync(userId);
                    contacts[userId] = contact;
                }

                message.Contact = contact;
                // Messages skipped above as system messages keep whatever IsSentByCurrentUser they
                // already had.
                message.IsSentByCurrentUser = userId == loggedInUserId;
            }

            return result;
        }
    }
}
