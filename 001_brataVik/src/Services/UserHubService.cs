/*
 * Keeps local contacts in step with the user records the hub returns. Three entry points collect
 * user ids and pass them to GetUsers: every member of the current host's rooms on a repeated
 * refresh, the ids with no local contact, or one room's members. GetUsers asks the hub for the
 * whole batch in one call and hands each returned user to StoreContact. StoreContact adds unknown
 * users and rewrites the name fields of known ones only when they differ. The refresh shares a
 * static semaphore and a static cancellation source with every instance of the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Constants;
using brataVik.DTO.Hub.Response;
using brataVik.Helpers;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;

namespace brataVik.Services
{
    /// <summary>
    /// Brings the users met in rooms from the hub into the local contacts.
    /// </summary>
    public class UserHubService : IUserHubService
    {
        private readonly IHubApiService _hubApiService;
        private readonly IContactService _contactService;
        private readonly IChatRoomService _chatRoomService;
        private readonly IChatRoomContactsService _chatRoomContactsService;
        /// <summary>
        /// Static and shared by all instances; ResetCancellationToken replaces it, so a source read
        /// before a reset is no longer the current one.
        /// </summary>
        public static CancellationTokenSource CancellationTokenSource { get; private set; } = new CancellationTokenSource();
        /// <summary>
        /// Static with one slot, so every instance hands PollingLoop the same single-holder gate.
        /// </summary>
        private static readonly SemaphoreSlim Mutex = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards the swap of CancellationTokenSource, so two resets at once cannot both renew the
        /// same source.
        /// </summary>
        private static readonly object CancelLock = new object();

        public UserHubService(IHubApiService hubApiService,
            IContactService contactService,
            IChatRoomService chatRoomService,
            IChatRoomContactsService chatRoomContactsService)
        {
            _hubApiService = EnsureArg.IsNotNull(hubApiService, nameof(hubApiService));
            _contactService = EnsureArg.IsNotNull(contactService, nameof(contactService));
            _chatRoomService = EnsureArg.IsNotNull(chatRoomService, nameof(chatRoomService));
            _chatRoomContactsService = EnsureArg.IsNotNull(chatRoomContactsService, nameof(chatRoomContactsService));
        }

        public Task RefreshUsers(CancellationToken cancellationToken)
        {
            return PollingLoop.RunAsync(Mutex, AppConstants.SyncInterval.UserRefreshIntervalSeconds, async () =>
            {
                // The members of every room of the current host are fetched again, so
                // renamed users show their new names.
                var roomIds = await _chatRoomService.GetAllIdsForTargetHostAsync();
                // A user who is in several rooms is listed once per room, so Distinct keeps the
                // hub request to one entry per user.
                var userIds = (await _chatRoomContactsService.GetContactIdsForChatRoomsAsync(roomIds)).Distinct().ToList();
                if (userIds.Any())
                {
                    await GetUsers(userIds);
                }
            }, cancellationToken);
        }

        public static void ResetCancellationToken()
        {
            lock (CancelLock)
            {
                // The old source goes to PollingLoop.Renew, and what it returns becomes the shared
                // source.
                CancellationTokenSource = PollingLoop.Renew(CancellationTokenSource);
            }
        }

        public async Task GetUsersIfNotExistInLocal(IEnumerable<Guid> userIds)
        {
            EnsureArg.IsNotNull(userIds, nameof(userIds));

            var unknownUserIds = new List<Guid>();
            // Example: ids [A, A, B] with A already stored give one lookup each for A and B and a
            // hub request for [B] only.
            foreach (var userId in userIds.Distinct())
            {
                if (await _contactService.GetAsync(userId) == null)
                {
                    unknownUserIds.Add(userId);
                }
            }

            if (unknownUserIds.Any())
            {
                await GetUsers(unknownUserIds);
            }
        }

        public async Task<bool> GetUsersForChatRoom(string targetIdentifier, Guid chatRoomId)
        {
            // Guid.Empty is rejected, as IsNotDefault checks against the type's default value.
            EnsureArg.IsNotDefault(chatRoomId, nameof(chatRoomId));

            var userIds = (await _chatRoomContactsService.GetContactIdsInChatRoomAsync(chatRoomId)).ToList();
            // A room with no stored members has nobody to fetch.
            if (!userIds.Any())
            {
                // True here means nothing failed, the same as an empty but successful hub reply in
                // GetUsers.
                return true;
            }

            return await GetUsers(userIds, targetIdentifier);
        }

        /// <summary>
        /// Returns false only when the hub reply is missing or not successful; a successful reply
        /// with no users still gives true. targetIdentifier stays null when called from
        /// RefreshUsers and GetUsersIfNotExistInLocal.
        /// </summary>
        private async Task<bool> GetUsers(IEnumerable<Guid> userIds, string targetIdentifier = null)
        {
            var result = await _hubApiService.GetUsers(userIds, targetIdentifier);
            if (result == null || !result.Success)
            {
                return false;
            }

            foreach (var user in result.Data?.Users ?? Enumerable.Empty<UserData>())
            {
                await StoreContact(user);
            }

            return true;
        }

        private async Task StoreContact(UserData user)
        {
            var contact = await _contactService.GetAsync(user.UserId);
            if (contact == null)
            {
                await _contactService.AddAsync(ContactHelpers.GetContact(user));
                return;
            }

            // Only what the hub sends is overwritten; a stored title stays.
            if (contact.FirstName != user.FirstName || contact.LastName != user.LastName || contact.UserName != user.EmailAddress)
            {
                // Example: a stored first name "Ann" against the hub's "Anna" makes the fields
                // differ, so all three are rewritten and saved in one update.
                contact.FirstName = user.FirstName;
                contact.LastName = user.LastName;
                contact.UserName = user.EmailAddress;
                await _contactService.UpdateAsync(contact);
            }
        }
    }
}
