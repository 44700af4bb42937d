/*
 * Tracks which users belong to which chat rooms, using one injected repository of ChatRoomContacts
 * rows that each pair a ChatRoomId with a UserId. Every method filters those rows by room, by
 * user, or by a set of rooms. Adding a user first reads the room's member ids, so this path
 * inserts a user at most once per room. Removing a whole room reads those ids, then looks up each
 * row again before deleting it.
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
    public class ChatRoomContactsService : IChatRoomContactsService
    {
        private readonly IGenericRepository<ChatRoomContacts> _chatRoomContactsRepository;

        public ChatRoomContactsService(IGenericRepository<ChatRoomContacts> chatRoomContactsRepository)
        {
            Ensure.That(chatRoomContactsRepository, nameof(chatRoomContactsRepository)).IsNotNull();

            _chatRoomContactsRepository = chatRoomContactsRepository;
        }

        public async Task AddAsync(ChatRoomContacts chatRoomContacts)
        {
            Ensure.That(chatRoomContacts, nameof(chatRoomContacts)).IsNotNull();

            // If the user is already in the room, nothing is inserted and no error is raised.
            var contactIds = await GetContactIdsInChatRoomAsync(chatRoomContacts.ChatRoomId);
            if (!contactIds.Contains(chatRoomContacts.UserId))
            {
                await _chatRoomContactsRepository.InsertAsync(chatRoomContacts);
            }
        }

        public async Task RemoveAsync(ChatRoomContacts chatRoomContacts)
        {
            Ensure.That(chatRoomContacts, nameof(chatRoomContacts)).IsNotNull();

            await _chatRoomContactsRepository.RemoveAsync(chatRoomContacts);
        }

        /// <summary>
        /// Deletes rows one at a time: one query for the member ids, then one lookup and one remove
        /// per member, so a room with 5 members costs 11 repository calls.
        /// </summary>
        public async Task RemoveAllByChatRoomIdAsync(Guid chatRoomId)
        {
            // For a Guid, IsNotEmpty rejects Guid.Empty, which is the same value that the
            // IsNotDefault checks elsewhere reject.
            Ensure.That(chatRoomId, nameof(chatRoomId)).IsNotEmpty();

            var contactIds = await GetContactIdsInChatRoomAsync(chatRoomId);

            foreach (var contactId in contactIds)
            {
                var model = await GetAsync(chatRoomId, contactId);

                await _chatRoomContactsRepository.RemoveAsync(model);
            }
        }

        public async Task<ChatRoomContacts> GetAsync(Guid chatRoomId, Guid contactId)
        {
            Ensure.That(chatRoomId, nameof(chatRoomId)).IsNotDefault();

            return (await _chatRoomContactsRepository.GetAsync(x =>
                x.ChatRoomId == chatRoomId && x.UserId == contactId)).FirstOrDefault();
        }

        public async Task<IEnumerable<Guid>> GetContactIdsInChatRoomAsync(Guid chatRoomId)
        {
            Ensure.That(chatRoomId, nameof(chatRoomId)).IsNotDefault();

            return (await _chatRoomContactsRepository.GetAsync(x => x.ChatRoomId == chatRoomId)).Select(x => x.UserId)
                .ToList();
        }

        public async Task<IEnumerable<Guid>> GetContactIdsForChatRoomsAsync(IEnumerable<Guid> chatRoomIds)
        {
            EnsureArg.IsNotNull(chatRoomIds, nameof(chatRoomIds));

            var chatRoomContacts = await _chatRoomContactsRepository.GetAsync(x => chatRoomIds.Contains(x.ChatRoomId));

            // Ids are not de-duplicated, so a user who belongs to both rooms A and B appears twice
            // in the result.
            return chatRoomContacts.Select(x => x.UserId).ToList();
        }

        public async Task<IEnumerable<Guid>> GetChatRoomIdsByContactIdAsync(Guid contactId,
            IEnumerable<Guid> roomIdsForTargetHost)
        {
            Ensure.That(contactId, nameof(contactId)).IsNotDefault();

            // A membership counts only if its room is in roomIdsForTargetHost, so rooms outside
            // that set are left out.
            return (await _chatRoomContactsRepository.GetAsync(x =>
                    x.UserId == contactId && roomIdsForTargetHost.Contains(x.ChatRoomId)))
                .Select(x => x.ChatRoomId).ToList();
        }

        public async Task<int> GetCountForChatRoomAsync(Guid chatRoomId)
        {
            Ensure.That(chatRoomId, nameof(chatRoomId)).IsNotDefault();

            // The repository counts matching rows itself, without returning them to this method.
            return await _chatRoomContactsRepository.CountAsync(x => x.ChatRoomId == chatRoomId);
        }
    }
}
