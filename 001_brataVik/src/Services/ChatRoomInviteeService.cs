/*
 * Stores and queries chat room invitees through a generic repository, where an invitee is
 * identified by a chat room id plus an email address. Adding first reads the room's current
 * address list and inserts only when the exact address is absent. Bulk removal reads that same
 * list, then fetches and removes each matching record one by one. Search loads every invitee and
 * filters in memory.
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
    public class ChatRoomInviteeService : IChatRoomInviteeService
    {
        private readonly IGenericRepository<ChatRoomInvitee> _chatRoomInviteeRepository;
        public ChatRoomInviteeService(IGenericRepository<ChatRoomInvitee> chatRoomInviteeRepository)
        {
            _chatRoomInviteeRepository = EnsureArg.IsNotNull(chatRoomInviteeRepository, nameof(chatRoomInviteeRepository));
        }

        public async Task AddAsync(ChatRoomInvitee chatRoomInvitee)
        {
            Ensure.That(chatRoomInvitee, nameof(chatRoomInvitee)).IsNotNull();

            var invitees = await GetInviteesForChatRoomAsync(chatRoomInvitee.ChatRoomId);

            if (!invitees.Contains(chatRoomInvitee.EmailAddress))
            {
                await _chatRoomInviteeRepository.InsertAsync(chatRoomInvitee);
            }
        }

        public async Task Remove(ChatRoomInvitee chatRoomInvitee)
        {
            Ensure.That(chatRoomInvitee, nameof(chatRoomInvitee)).IsNotNull();

            await _chatRoomInviteeRepository.RemoveAsync(chatRoomInvitee);
        }

        public async Task RemoveAllByChatRoomIdAsync(Guid chatRoomId)
        {
            Ensure.That(chatRoomId, nameof(chatRoomId)).IsNotEmpty();

            var invitees = await GetInviteesForChatRoomAsync(chatRoomId);

            foreach (var inviteeEmailAddress in invitees)
            {
                // Re-reads each record by room and address because the list holds only email
                // strings, not the entities that RemoveAsync needs.
                var invitee = await GetAsync(chatRoomId, inviteeEmailAddress);
                await _chatRoomInviteeRepository.RemoveAsync(invitee);
            }
        }

        public async Task<ChatRoomInvitee> GetAsync(Guid chatRoomId, string inviteeEmailAddress)
        {
            Ensure.That(chatRoomId, nameof(chatRoomId)).IsNotDefault();

            var queryable = await _chatRoomInviteeRepository.GetAsync(x => x.ChatRoomId == chatRoomId && x.EmailAddress == inviteeEmailAddress);
            // Returns null when no record matches, and only the first record when several share
            // the same room and address.
            return queryable.FirstOrDefault();
        }

        public async Task<List<string>> GetInviteesForChatRoomAsync(Guid chatRoomId)
        {
            Ensure.That(chatRoomId, nameof(chatRoomId)).IsNotDefault();

            var queryable = await _chatRoomInviteeRepository.GetAsync(x => x.ChatRoomId == chatRoomId);
            return queryable.Select(x => x.EmailAddress).ToList();
        }

        public async Task<int> GetCountForChatRoomAsync(Guid chatRoomId)
        {
            Ensure.That(chatRoomId, nameof(chatRoomId)).IsNotDefault();

            return await _chatRoomInviteeRepository.CountAsync(x => x.ChatRoomId == chatRoomId);
        }

        /// <summary>
        /// Performs a case-insensitive contains query given the supplied emailAddress and chatRoomId
        /// </summary>
        /// <param name="emailAddress">The emailAddress to search for</param>
        /// <param name="roomIdsForTargetHost">The chatRoomIds to search against</param>
        public async Task<IEnumerable<ChatRoomInvitee>> SearchByEmailAddressAsync(string emailAddress, IEnumerable<Guid> roomIdsForTargetHost)
        {
            EnsureArg.IsNotNullOrWhiteSpace(emailAddress);

            var invitees = await _chatRoomInviteeRepository.GetAllAsync();
            return invitees.Where(x => roomIdsForTargetHost.Contains(x.ChatRoomId) && !string.IsNullOrEmpty(x.EmailAddress) && x.EmailAddress.Contains(emailAddress, StringComparison.OrdinalIgnoreCase));
        }
    }
}
