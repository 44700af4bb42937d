/*
 * Keeps a chat room's local message store in step with a hub API. A polling loop fetches messages
 * using the newest stored message id, saves any it receives, asks the user hub service about their
 * senders, and raises weak events so a page can refresh or react to an invalid room. Sending posts
 * either a command or plain content the same way and stores whatever messages come back. A static
 * one-slot semaphore lets only one polling loop run at a time across all instances, and a static
 * token source that can be swapped under a lock gives callers a shared way to stop that loop.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Constants;
using brataVik.DTO;
using brataVik.DTO.Hub.Response;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;
using MvvmHelpers;

namespace brataVik.Services
{
    public class ChatMessageHubService : IChatMessageHubService
    {
        private readonly IUserHubService _userHubService;
        private readonly IChatMessageService _chatMessageService;
        private readonly IHubApiService _hubApiService;
        /// <summary>
        /// Handlers for all three events are kept by MvvmHelpers WeakEventManager instances, which
        /// hold weak references, so subscribing pages are not kept alive by this service.
        /// </summary>
        public event EventHandler RefreshChatMessagesPageEvent
        {
            add => _refreshMessagesPageEventManager.AddEventHandler(value);
            remove => _refreshMessagesPageEventManager.RemoveEventHandler(value);
        }
        public event EventHandler<AddChatMessageApiEventArgs> AddChatMessageEvent
        {
            add => _addChatMessageEventManager.AddEventHandler(value);
            remove => _addChatMessageEventManager.RemoveEventHandler(value);
        }
        public event EventHandler InvalidChatRoomEvent
        {
            add => _invalidChatRoomEventManager.AddEventHandler(value);
            remove => _invalidChatRoomEventManager.RemoveEventHandler(value);
        }
        private readonly WeakEventManager _refreshMessagesPageEventManager = new WeakEventManager();
        private readonly WeakEventManager _addChatMessageEventManager = new WeakEventManager();
        private readonly WeakEventManager _invalidChatRoomEventManager = new WeakEventManager();
        /// <summary>
        /// Static, so every instance shares it; ResetCancellationToken replaces it, so callers must
        /// read the property again after a reset rather than keep the old source.
        /// </summary>
        public static CancellationTokenSource CancellationTokenSource { get; private set; } = new CancellationTokenSource();
        /// <summary>
        /// One slot shared by all instances; it gates the polling loop in RefreshChatMessagesAsync.
        /// </summary>
        private static readonly SemaphoreSlim Mutex = new SemaphoreSlim(1, 1);
        private static readonly object CancelLock = new object();

        public ChatMessageHubService(IHubApiService hubApiService,
            IChatMessageService chatMessageService,
            IUserHubService userHubService)
        {
            _chatMessageService = EnsureArg.IsNotNull(chatMessageService, nameof(chatMessageService));
            _hubApiService = EnsureArg.IsNotNull(hubApiService, nameof(hubApiService));
            _userHubService = EnsureArg.IsNotNull(userHubService, nameof(userHubService));
        }

        public async Task RefreshChatMessagesAsync(Guid roomId, CancellationToken cancellationToken)
        {
            // we need the roomId to keep calling this api
            EnsureArg.IsNotDefault(roomId, nameof(roomId));
            var acquired = false;
            try
            {
                // A zero timeout makes this return false at once if another loop holds the slot,
                // so a second call simply returns without polling. An already cancelled token
                // throws here while acquired is still false, so nothing is released.
                acquired = await Mutex.WaitAsync(0, cancellationToken);
                if (acquired)
                {
                    do
                    {
                        try
                        {
                            // The start time is taken before the fetch so the interval runs from
                            // start to start: with a 5 second interval and a 2 second fetch the
                            // delay is 3 seconds, and a 6 second fetch gives a negative span, so
                            // no delay and the next pass begins at once.
                            var refreshStartedOn = DateTime.Now;
                            var result = await GetChatMessagesAsync(roomId);
                            if (result.HasNewMessages)
                            {
                                _refreshMessagesPageEventManager.HandleEvent(this, EventArgs.Empty, nameof(RefreshChatMessagesPageEvent));
                            }
                            if (result.IsInvalidChatRoom)
                            {
                                _invalidChatRoomEventManager.HandleEvent(this, EventArgs.Empty, nameof(InvalidChatRoomEvent));
                            }

                            // sleep for 5 seconds
                            var sleepFor = refreshStartedOn.AddSeconds(AppConstants.SyncInterval.MessagesRefreshIntervalSeconds) - DateTime.Now;
                            if (sleepFor > TimeSpan.Zero)
                            {
                                await Task.Delay(sleepFor, cancellationToken);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation during the fetch or the delay leaves the loop so the
                            // slot is released below.
                            break;
                        }
                        catch (Exception ex)
                        {
                            // Other errors are logged and the loop continues; the delay is skipped
                            // for that pass, so the next fetch starts straight away.
                            ErrorManagementService.LogException(LoggingHelper.Log(), ex, LogLevel.Critical);
                        }
                    }
                    while (!cancellationToken.IsCancellationRequested);
                    // Only the normal exit releases here; the outer catches cover the other paths,
                    // and the acquired flag stops them from releasing a slot this call never took.
                    Mutex.Release();
                }
            }
            catch (OperationCanceledException)
            {
                if (acquired)
                {
                    Mutex.Release();
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(LoggingHelper.Log(), ex, LogLevel.Critical);
                if (acquired)
                {
                    Mutex.Release();
                }
            }
        }

        public static void ResetCancellationToken()
        {
            lock (CancelLock)
            {
                if (CancellationTokenSource.Token.CanBeCanceled)
                {
                    // Cancelling before disposal signals any loop still using the old token to
                    // stop.
                    CancellationTokenSource.Cancel();
                }
                CancellationTokenSource.Dispose();
                CancellationTokenSource = new CancellationTokenSource();
            }
        }

        public async Task<GetChatMessagesResult> GetChatMessagesAsync(Guid roomId, string targetIdentifier = null)
        {
            EnsureArg.IsNotDefault(roomId, nameof(roomId));
            // The newest locally stored message id is sent with the request, so a room with no
            // stored messages passes whatever the message service returns for that case.
            var latestMessageId = await _chatMessageService.GetLatestMessageIdAsync(roomId);
            var result = await _hubApiService.GetMessages(roomId, latestMessageId, targetIdentifier);
            var apiResult = new GetChatMessagesResult();
            if (result.Success)
            {
                apiResult.Success = true;
                apiResult.HasNewMessages = await ProcessNewMessagesFromResponse(result);
            }
            else
            {
                // On failure Success stays false, and IsInvalidChatRoom is set only when the error
                // list holds the InvalidChatRoom code; the polling loop turns that into
                // InvalidChatRoomEvent.
                apiResult.IsInvalidChatRoom = result.Errors.Contains(HubConstants.ApiErrors.InvalidChatRoom);
            }
            return apiResult;
        }

        public async Task SendChatMessageAsync(Guid roomId, ChatMessage chatMessage)
        {
            EnsureArg.IsNotDefault(roomId, nameof(roomId));
            EnsureArg.IsNotNull(chatMessage, nameof(chatMessage));
            var latestMessageId = await _chatMessageService.GetLatestMessageIdAsync(roomId);
            ApiResponseData<MessagesResponseData> result;
            // The command path needs both the in-progress flag and a CommandId; if either is
            // missing the message content is sent as a plain message.
            if (chatMessage.IsInProgressDaldanexCommandRequest && chatMessage.CommandId.HasValue)
            {
                result = await _hubApiService.SendChatCommand(roomId, latestMessageId, chatMessage.CommandId.GetValueOrDefault());
            }
            else
            {
                result = await _hubApiService.AddMessage(roomId, latestMessageId, chatMessage.Content);
            }
            // A failed call raises AddChatMessageEvent with false. A successful call raises it
            // with true only when the response carried at least one message, so a success with no
            // messages raises nothing.
            if (!result.Success)
            {
                _addChatMessageEventManager.HandleEvent(this, new AddChatMessageApiEventArgs(false, chatMessage, latestMessageId), nameof(AddChatMessageEvent));
                return;
            }
            var hasNewMessages = await ProcessNewMessagesFromResponse(result);
            if (hasNewMessages)
            {
                _addChatMessageEventManager.HandleEvent(this, new AddChatMessageApiEventArgs(true, chatMessage, latestMessageId), nameof(AddChatMessageEvent));
            }
        }


        private async Task<bool> ProcessNewMessagesFromResponse(ApiResponseData<MessagesResponseData> response)
        {
            // Null data or an empty list returns false, and nothing is stored or looked up.
            if (response.Data == null || response.Data.Messages.Any() == false)
            {
                return false;
            }
            var newMessages = response.Data.Messages;
            // Select is lazy, so mapping happens while AddRangeAsync enumerates the sequence.
            var messages = newMessages.Select(MapChatMessageData);
            await _chatMessageService.AddRangeAsync(messages);
            // Null and empty user ids are skipped, and ToList keeps the sequence from being
            // enumerated twice by Any and the call below.
            var userIdentifiers = newMessages.Where(x => x.UserId != null && x.UserId != Guid.Empty).Select(x=>x.UserId.Value).ToList();
            if (userIdentifiers.Any())
            {
                await _userHubService.GetUsersIfNotExistInLocal(userIdentifiers);
            }
            return true;
        }

        /// <summary>
        /// Copies five fields one to one; the response's CreatedOn value is stored as CreatedOnUtc.
        /// </summary>
        private ChatMessage MapChatMessageData(MessageResponseData messageData)
        {
            EnsureArg.IsNotNull(messageData, nameof(messageData));
            return new ChatMessage
            {
                Id = messageData.MessageId,
                ChatRoomId = messageData.ChatRoomId,
                CreatedOnUtc = messageData.CreatedOn,
                Content = messageData.Content,
                UserId = messageData.UserId
            };
        }
    }
}
