/*
 * Mirrors the hub's chat rooms for a target host into local storage. A refresh loop runs
 * SyncChatRoomsAsync through PollingLoop under a semaphore shared by every instance, and raises
 * RefreshChatRoomPageEvent only when the stored list was rewritten. A sync fetches the rooms and
 * compares a hash of the list and the local room count with what was last stored for that host.
 * When they differ, it removes vanished rooms, rewrites rooms, members, invitees and cases, asks
 * the user service for members not held locally and stores the unread count. Creating a room takes
 * two calls: CreateChatRoomInHubAsync, then StoreChatRoomLocallyAsync with the id the hub
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Constants;
using brataVik.DTO.Hub.Request;
using brataVik.DTO.Hub.Response;
using brataVik.DTO.Navigation;
using brataVik.Extensions;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;
using MvvmHelpers;

namespace brataVik.Services
{
    /// <summary>
    /// Keeps the local rooms, their members, invitees and cases in step with the hub.
    /// </summary>
    public class ChatRoomHubService : IChatRoomHubService
    {
        private readonly IHubApiService _hubApiService;
        private readonly IGenericRepository<ChatRoom> _chatRoomRepository;
        private readonly IChatRoomContactsService _chatRoomContactsService;
        private readonly IChatRoomInviteeService _chatRoomInviteeService;
        private readonly IAssociatedCaseService _associatedCaseService;
        private readonly IContactService _contactService;
        private readonly ITargetHostEnvironmentService _targetHostEnvironmentService;
        private readonly IAuthenticationService _authenticationService;
        /// <summary>
        /// Subscribers are held through a WeakEventManager, so a page subscribed to the refresh
        /// event is not kept alive by this service alone.
        /// </summary>
        public event EventHandler RefreshChatRoomPageEvent
        {
            add => _refreshChatRoomPageEventManager.AddEventHandler(value);
            remove => _refreshChatRoomPageEventManager.RemoveEventHandler(value);
        }
        private readonly WeakEventManager _refreshChatRoomPageEventManager = new WeakEventManager();
        /// <summary>
        /// Static, so every instance and caller shares one source; ResetCancellationToken replaces
        /// it with what PollingLoop.Renew returns, so a token taken before a reset belongs to the
        /// earlier source.
        /// </summary>
        public static CancellationTokenSource CancellationTokenSource { get; private set; } = new CancellationTokenSource();
        /// <summary>
        /// One slot, static, and handed to every refresh loop, so loops started from different
        /// instances share the same semaphore.
        /// </summary>
        private static readonly SemaphoreSlim Mutex = new SemaphoreSlim(1, 1);
        private static readonly object CancelLock = new object();
        // Hash of the last room list stored per host; a changed room hashes differently.
        private static readonly Dictionary<string, int> StoredChatRoomsHashCodes = new Dictionary<string, int>();

        public ChatRoomHubService(IHubApiService hubApiService,
            IGenericRepository<ChatRoom> chatRoomRepository,
            IChatRoomContactsService chatRoomContactsService,
            IChatRoomInviteeService chatRoomInviteeService,
            IAssociatedCaseService associatedCaseService,
            IContactService contactService,
            ITargetHostEnvironmentService targetHostEnvironmentService,
            IAuthenticationService authenticationService)
        {
            _hubApiService = EnsureArg.IsNotNull(hubApiService, nameof(hubApiService));
            _chatRoomRepository = EnsureArg.IsNotNull(chatRoomRepository, nameof(chatRoomRepository));
            _chatRoomContactsService = EnsureArg.IsNotNull(chatRoomContactsService, nameof(chatRoomContactsService));
            _chatRoomInviteeService = EnsureArg.IsNotNull(chatRoomInviteeService, nameof(chatRoomInviteeService));
            _associatedCaseService = EnsureArg.IsNotNull(associatedCaseService, nameof(associatedCaseService));
            _contactService = EnsureArg.IsNotNull(contactService, nameof(contactService));
            _targetHostEnvironmentService = EnsureArg.IsNotNull(targetHostEnvironmentService, nameof(targetHostEnvironmentService));
            _authenticationService = EnsureArg.IsNotNull(authenticationService, nameof(authenticationService));
        }

        /// <summary>
        /// Each pass reads the current host at that moment. The page event is raised only when a
        /// sync rewrote data and the token is still live, so a pass that finishes after
        /// cancellation stores its rooms but stays silent.
        /// </summary>
        public Task RefreshChatRooms(CancellationToken cancellationToken)
        {
            return PollingLoop.RunAsync(Mutex, AppConstants.SyncInterval.ChatRoomsRefreshIntervalSeconds, async () =>
            {
                var targetIdentifier = await _targetHostEnvironmentService.GetCurrentTargetHostIdentifierAsync();
                var result = await SyncChatRoomsAsync(targetIdentifier);
                if (result.HasChanged && !cancellationToken.IsCancellationRequested)
                {
                    _refreshChatRoomPageEventManager.HandleEvent(this, EventArgs.Empty, nameof(RefreshChatRoomPageEvent));
                }
            }, cancellationToken);
        }

        public static void ResetCancellationToken()
        {
            lock (CancelLock)
            {
                CancellationTokenSource = PollingLoop.Renew(CancellationTokenSource);
            }
        }

        public async Task<bool> GetChatRoomsFromServerAsync(string targetIdentifier)
        {
            // Only the success flag is returned; a changed list raises no page event here, unlike
            // the refresh loop.
            return (await SyncChatRoomsAsync(targetIdentifier)).Success;
        }

        public async Task<ApiResponseData<ChatRoomsResponseData>> CreateChatRoomInHubAsync(ChatRoomCreateNavigationData chatRoomCreateData)
        {
            EnsureArg.IsNotNull(chatRoomCreateData, nameof(chatRoomCreateData));

            // Null contacts or invitees are sent as empty lists and a missing case as a null
            // referral id, so the request never carries null collections.
            var request = new CreateChatRoomRequestData
            {
                CreatedBy = await _authenticationService.GetLoggedInUserId(),
                Title = chatRoomCreateData.Title,
                AssociatedReferralId = chatRoomCreateData.AssociatedCase?.ReferralId,
                UserIds = chatRoomCreateData.Contacts?.Select(x => x.Id).ToList() ?? new List<Guid>(),
                NonUserEmails = chatRoomCreateData.Invitees?.ToList() ?? new List<string>()
            };

            return await _hubApiService.CreateChatRoom(request);
        }

        public async Task StoreChatRoomLocallyAsync(ChatRoomCreateNavigationData chatRoomCreateData, Guid chatRoomId)
        {
            EnsureArg.IsNotNull(chatRoomCreateData, nameof(chatRoomCreateData));
            // The id is meant to be the one the hub returned from CreateChatRoomInHubAsync; an
            // empty Guid is rejected before anything is written.
            EnsureArg.IsNotDefault(chatRoomId, nameof(chatRoomId));

            var createdBy = await _authenticationService.GetLoggedInUserId();
            await _chatRoomRepository.InsertRangeAsync(new[]
            {
                new ChatRoom
                {
                    // The host identifier is read at store time, so the room is filed under
                    // whichever host is current when this runs.
                    Id = chatRoomId,
                    Title = chatRoomCreateData.Title,
                    TargetIdentifier = await _targetHostEnvironmentService.GetCurrentTargetHostIdentifierAsync(),
                    CreatedBy = createdBy,
                    CreatedOnUtc = DateTime.UtcNow,
                    AssociatedCaseId = chatRoomCreateData.AssociatedCase?.ReferralId
                }
            });

            // The creator is a member too, as the hub makes them.
            await _chatRoomContactsService.AddAsync(new ChatRoomContacts { ChatRoomId = chatRoomId, UserId = createdBy });
            foreach (var contact in chatRoomCreateData.Contacts ?? new List<Contact>())
            {
                // A contact is saved locally only if no record with its id exists; the membership
                // row is added either way.
                if (await _contactService.GetAsync(contact.Id) == null)
                {
                    await _contactService.AddAsync(contact);
                }
                await _chatRoomContactsService.AddAsync(new ChatRoomContacts { ChatRoomId = chatRoomId, UserId = contact.Id });
            }

            foreach (var invitee in chatRoomCreateData.Invitees ?? new List<string>())
            {
                await _chatRoomInviteeService.AddAsync(new ChatRoomInvitee { ChatRoomId = chatRoomId, EmailAddress = invitee });
            }

            if (chatRoomCreateData.AssociatedCase != null)
            {
                await StoreAssociatedCaseAsync(chatRoomCreateData.AssociatedCase);
            }
        }

        /// <summary>
        /// Returns (false, false) when the hub call fails, returns no data or no host can be named,
        /// (true, false) when the list matches the last stored one, and (true, true) after a
        /// rewrite.
        /// </summary>
        private async Task<(bool Success, bool HasChanged)> SyncChatRoomsAsync(string targetIdentifier)
        {
            var result = await _hubApiService.GetAllChatRooms(targetIdentifier);
            if (result == null || !result.Success || result.Data == null)
            {
                return (false, false);
            }

            // The rooms belong to the host asked for, or to the current one when none was named.
            var roomsTargetIdentifier = string.IsNullOrEmpty(targetIdentifier)
                ? await _targetHostEnvironmentService.GetCurrentTargetHostIdentifierAsync()
                : targetIdentifier;
            if (string.IsNullOrEmpty(roomsTargetIdentifier))
            {
                return (false, false);
            }

            // A null room list counts as empty; if the host had rooms before, the hash or count
            // differs, and StoreChatRoomsAsync then removes every local room for that host.
            var chatRooms = result.Data.ChatRooms?.ToList() ?? new List<ChatRoomResponseData>();
            var hashCode = chatRooms.GetEnumerableHashCode();
            int storedHashCode;
            bool isStored;
            // The dictionary is static and shared across threads, so reads and writes are locked,
            // but separately, so two syncs of one host can both see the old hash and both rewrite.
            lock (StoredChatRoomsHashCodes)
            {
                isStored = StoredChatRoomsHashCodes.TryGetValue(roomsTargetIdentifier, out storedHashCode);
            }

            // The same list as last time is not rewritten, unless the local rooms were wiped since
            // (a login as another user empties the database).
            if (isStored && storedHashCode == hashCode &&
                await _chatRoomRepository.CountAsync(x => x.TargetIdentifier == roomsTargetIdentifier) == chatRooms.Count)
            {
                // Example: the first sync for a host finds no stored hash, so isStored is false
                // and the list is written; later passes skip only when both the hash and the local
                // count match.
                return (true, false);
            }

            // The hash is recorded only after rooms, users and the unread count are stored, so if
            // any of these throws, the next pass finds no matching hash and writes again.
            await StoreChatRoomsAsync(roomsTargetIdentifier, chatRooms);
            // Members not met before are fetched now, so their names are there when the list shows.
            await GetService.Resolve<IUserHubService>().GetUsersIfNotExistInLocal(chatRooms.SelectMany(x => x.RegisteredChatUsers ?? new List<Guid>()));
            await _targetHostEnvironmentService.UpdateUnreadMessageCountAsync(roomsTargetIdentifier, result.Data.UnreadMessageCount);

            lock (StoredChatRoomsHashCodes)
            {
                StoredChatRoomsHashCodes[roomsTargetIdentifier] = hashCode;
            }

            return (true, true);
        }

        /// <summary>
        /// Rooms are reconciled in three steps. Vanished rooms go first, then every returned room
        /// is inserted, then each room's members, invitees and case are replaced from the hub data.
        /// </summary>
        private async Task StoreChatRoomsAsync(string targetIdentifier, IList<ChatRoomResponseData> chatRooms)
        {
            var returnedIds = chatRooms.Select(x => x.ChatRoomId).ToList();

            // Rooms the hub no longer returns (left or removed) are dropped with their members.
            var storedChatRooms = await _chatRoomRepository.GetAsync(x => x.TargetIdentifier == targetIdentifier);
            // Example: rooms A, B and C are stored and the hub returns B, C and D; A's members and
            // invitees are removed before A itself, and B, C and D go to the insert below.
            foreach (var storedChatRoom in storedChatRooms.ToList().Where(x => !returnedIds.Contains(x.Id)))
            {
                await _chatRoomContactsService.RemoveAllByChatRoomIdAsync(storedChatRoom.Id);
                await _chatRoomInviteeService.RemoveAllByChatRoomIdAsync(storedChatRoom.Id);
                await _chatRoomRepository.RemoveAsync(storedChatRoom);
            }

            await _chatRoomRepository.InsertRangeAsync(chatRooms.Select(x => new ChatRoom
            {
                Id = x.ChatRoomId,
                Title = x.Title,
                TargetIdentifier = targetIdentifier,
                CreatedBy = x.CreatedByUserId,
                CreatedOnUtc = x.CreatedOn,
                AssociatedCaseId = x.AssociatedCase?.ReferralId,
                ServerLatestMessageCreatedOn = x.LatestMessageCreatedOn,
                UnreadMessageCount = x.UnreadMessageCount
            }).ToList());

            foreach (var chatRoom in chatRooms)
            {
                // Removing every member before re-adding makes the local list exactly the hub's,
                // so someone who left the room disappears locally too; invitees are replaced the
                // same way.
                await _chatRoomContactsService.RemoveAllByChatRoomIdAsync(chatRoom.ChatRoomId);
                foreach (var userId in chatRoom.RegisteredChatUsers ?? new List<Guid>())
                {
                    await _chatRoomContactsService.AddAsync(new ChatRoomContacts { ChatRoomId = chatRoom.ChatRoomId, UserId = userId });
                }

                await _chatRoomInviteeService.RemoveAllByChatRoomIdAsync(chatRoom.ChatRoomId);
                foreach (var emailAddress in chatRoom.NonRegisteredChatUsers ?? new List<string>())
                {
                    await _chatRoomInviteeService.AddAsync(new ChatRoomInvitee { ChatRoomId = chatRoom.ChatRoomId, EmailAddress = emailAddress });
                }

                if (chatRoom.AssociatedCase != null)
                {
                    await StoreAssociatedCaseAsync(chatRoom.AssociatedCase);
                }
            }
        }

        /// <summary>
        /// Upserts by referral id: the stored case is updated if one exists, otherwise a new one is
        /// added. Every detail field is overwritten with the hub's values, nulls included, while
        /// ReferralId is set only on a new record.
        /// </summary>
        private async Task StoreAssociatedCaseAsync(DaldanexCaseData caseData)
        {
            var associatedCase = await _associatedCaseService.GetByReferralIdAsync(caseData.ReferralId);
            var isNew = associatedCase == null;

            associatedCase ??= new AssociatedCase { ReferralId = caseData.ReferralId };
            associatedCase.CaseId = caseData.CaseId;
            associatedCase.DonorId = caseData.DonorId;
            associatedCase.UnosId = caseData.UnosId;
            associatedCase.DonorFirstName = caseData.DonorFirstName;
            associatedCase.DonorLastName = caseData.DonorLastName;
            associatedCase.ReferringOrganizationName = caseData.ReferringOrganizationName;

            if (isNew)
            {
                await _associatedCaseService.AddAsync(associatedCase);
            }
            else
            {
                await _associatedCaseService.UpdateAsync(associatedCase);
            }
        }
    }
}
