/*
 * Wraps the chat room repository in two kinds of reads. The count, existence check and lookup by
 * id go straight to the repository and see rooms of every host. The host-scoped reads first ask
 * the host environment service for the current identifier and then query on it. The title search,
 * the id list and the case lookup all call GetAllForTargetHostAsync and filter its result in
 * memory, so each of them returns an empty list when no host is chosen.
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
    /// Local store of chat rooms; the "for target host" reads see only the current host's rooms.
    /// </summary>
    public class ChatRoomService : IChatRoomService
    {
        private readonly IGenericRepository<ChatRoom> _chatRoomRepository;
        private readonly ITargetHostEnvironmentService _targetHostEnvironmentService;

        public ChatRoomService(IGenericRepository<ChatRoom> chatRoomRepository,
            ITargetHostEnvironmentService targetHostEnvironmentService)
        {
            // EnsureArg.IsNotNull throws on a null dependency and returns the value otherwise, so
            // a missing service fails at construction rather than on first use.
            _chatRoomRepository = EnsureArg.IsNotNull(chatRoomRepository, nameof(chatRoomRepository));
            _targetHostEnvironmentService = EnsureArg.IsNotNull(targetHostEnvironmentService, nameof(targetHostEnvironmentService));
        }

        public async Task<int> CountAllAsync()
        {
            return await _chatRoomRepository.CountAllAsync();
        }

        public async Task<bool> ExistsAsync(Guid chatRoomId)
        {
            // Existence is a count of rows with this id, so a stored room gives true however many
            // rows share the id.
            return await _chatRoomRepository.CountAsync(x => x.Id == chatRoomId) > 0;
        }

        public async Task<ChatRoom> GetAsync(Guid chatRoomId)
        {
            // FirstOrDefault gives null when no row matches, and one of the rows when several
            // share the id.
            return (await _chatRoomRepository.GetAsync(x => x.Id == chatRoomId)).FirstOrDefault();
        }

        public async Task UpdateAsync(ChatRoom chatRoom)
        {
            EnsureArg.IsNotNull(chatRoom, nameof(chatRoom));

            await _chatRoomRepository.UpdateAsync(chatRoom);
        }

        public async Task<IEnumerable<ChatRoom>> GetAllForTargetHostAsync()
        {
            // Rooms are matched to this identifier by exact string equality on TargetIdentifier.
            var targetIdentifier = await _targetHostEnvironmentService.GetCurrentTargetHostIdentifierAsync();

            // With no host chosen there are no rooms to show.
            if (string.IsNullOrEmpty(targetIdentifier))
            {
                return new List<ChatRoom>();
            }

            return (await _chatRoomRepository.GetAsync(x => x.TargetIdentifier == targetIdentifier)).ToList();
        }

        public async Task<IEnumerable<ChatRoom>> SearchByTitle(string title)
        {
            EnsureArg.IsNotNullOrWhiteSpace(title, nameof(title));

            // The match is a case-insensitive substring test, so "proj" finds "Project A". Rooms
            // with a null or empty title are skipped, and a blank search text throws in the guard
            // above.
            return (await GetAllForTargetHostAsync())
                .Where(x => !string.IsNullOrEmpty(x.Title) && x.Title.Contains(title, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        public async Task<IEnumerable<Guid>> GetAllIdsForTargetHostAsync()
        {
            // Ids come from the host-scoped read, so rooms of other hosts never appear here.
            return (await GetAllForTargetHostAsync()).Select(x => x.Id).ToList();
        }

        public async Task<IEnumerable<ChatRoom>> GetAllByAssociatedCaseId(Guid referralId)
        {
            // A room keeps the case's referral id in AssociatedCaseId.
            return (await GetAllForTargetHostAsync()).Where(x => x.AssociatedCaseId == referralId).ToList();
        }
    }
}
