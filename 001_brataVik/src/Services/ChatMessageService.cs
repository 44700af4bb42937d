/*
 * Wraps a generic ChatMessage repository with room-scoped reads, duplicate-guarded inserts, bulk
 * removal and a search by user id. Every room-id argument is rejected when it is Guid.Empty.
 * GetAsync sorts a room's messages by CreatedOnUtc, while GetMessagesByChatRoomIdAsync returns
 * them in repository order. Both the latest-id lookup and the later-than filter key on SqlGuid, so
 * an id from GetLatestMessageIdAsync can be passed to GetMessagesLaterThanAsync to get the
 * messages after it in that ordering.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Models;
using brataVik.Services.Interfaces;

namespace brataVik.Services
{
    public class ChatMessageService : IChatMessageService
    {
        private readonly IGenericRepository<ChatMessage> _chatMessageRepository;

        public ChatMessageService(IGenericRepository<ChatMessage> chatMessageRepository)
        {
            _chatMessageRepository = EnsureArg.IsNotNull(chatMessageRepository, nameof(chatMessageRepository));
        }

        public async Task<ICollection<ChatMessage>> GetAsync(Guid roomId)
        {
            EnsureArg.IsNotEmpty(roomId, nameof(roomId));

            var list = await _chatMessageRepository.GetAsync(x => x.ChatRoomId == roomId);
            return list.OrderBy(x => x.CreatedOnUtc).ToList();
        }

        public async Task AddAsync(ChatMessage chatMessage)
        {
            EnsureArg.IsNotNull(chatMessage, nameof(chatMessage));

            // An insert happens only when no stored message has this Id, so re-adding a message is
            // a no-op; AddRangeAsync performs no such check.
            if (await _chatMessageRepository.CountAsync(x => x.Id == chatMessage.Id) == 0)
            {
                await _chatMessageRepository.InsertAsync(chatMessage);
            }
        }

        public async Task AddRangeAsync(IEnumerable<ChatMessage> messages)
        {
            EnsureArg.IsNotNull(messages, nameof(messages));

            await _chatMessageRepository.InsertRangeAsync(messages);
        }

        public async Task<int> CountAsync() => await _chatMessageRepository.CountAllAsync();

        public async Task<Guid?> GetLatestMessageIdAsync(Guid roomId)
        {
            EnsureArg.IsNotEmpty(roomId, nameof(roomId));

            // The key is a SqlGuid, which orders by SQL Server's byte order rather than
            // Guid.CompareTo; when the room has no messages the record is null and null is
            // returned.
            var record = await _chatMessageRepository.LastOrDefaultAsync(x => x.ChatRoomId == roomId, x => new SqlGuid(x.Id));
            return record?.Id;
        }

        public async Task<List<ChatMessage>> GetMessagesLaterThanAsync(Guid roomId, Guid? messageId)
        {
            EnsureArg.IsNotEmpty(roomId, nameof(roomId));

            // A null or empty id means nothing has been seen yet, so the whole room is returned,
            // unsorted.
            if (!messageId.HasValue || messageId.Value == Guid.Empty)
            {
                return (await GetMessagesByChatRoomIdAsync(roomId)).ToList();
            }

            var all = await _chatMessageRepository.GetAllAsync();
            // Every message is loaded and filtered in memory, keeping those whose id sorts after
            // messageId in SqlGuid order.
            return all.AsQueryable().Where(x => x.ChatRoomId == roomId && new SqlGuid(x.Id).CompareTo(new SqlGuid(messageId.Value)) > 0).ToList();
        }

        public async Task<IEnumerable<ChatMessage>> GetMessagesByChatRoomIdAsync(Guid chatRoomId)
        {
            EnsureArg.IsNotEmpty(chatRoomId, nameof(chatRoomId));

            return await _chatMessageRepository.GetAsync(x => x.ChatRoomId == chatRoomId);
        }

        public async Task RemoveAllAsync(Guid chatRoomId)
        {
            EnsureArg.IsNotEmpty(chatRoomId, nameof(chatRoomId));

            var messages = await GetMessagesByChatRoomIdAsync(chatRoomId);
            foreach (var message in messages)
            {
                await _chatMessageRepository.RemoveAsync(message);
            }
        }

        public async Task<List<ChatMessage>> SearchAsync(string searchQuery)
        {
            EnsureArg.IsNotNullOrWhiteSpace(searchQuery);

            string query = searchQuery.ToUpperInvariant();

            // Both sides are uppercased, so the match on the user id's text is case-insensitive.
            var finalList = await _chatMessageRepository.GetAsync(x =>
                x.UserId.ToString().ToUpperInvariant().Contains(query));

            // Only one message per room is kept, the first in repository order, so the result
            // lists rooms that contain a match.
            return finalList
                .GroupBy(n => n.ChatRoomId)
                .Select(g => g.FirstOrDefault())
                .ToList();
        }
    }
}
