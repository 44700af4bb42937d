using EnsureThat;
using brataVik.Constants;
using brataVik.DTO;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using brataVik.ViewModels;
using brataVik.ViewModels.Messages;
using brataVik.Views;
using brataVik.Views.Messages;
using Microsoft.Extensions.Logging;
using MvvmHelpers;
using Prism.Common;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace brataVik.Services
{
    /// <summary>
    /// Represents all push notification actions and business logic the system and user make once a push notification is integrated inside the system.
    /// </summary>
    public class PushNotificationActionService : IPushNotificationActionService
    {
        /// <summary>
        /// A <see cref="SessionManager"/> object used to keep track of session details and loggedin state for the app.
        /// </summary>
        private readonly SessionManager _sessionManager;

        /// <summary>
        /// An <see cref="IChatRoomService"/> object used to interact with chat room data source.
        /// </summary>
        private readonly IChatRoomService _chatRoomService;

        /// <summary>
        /// A <see cref="IChatRoomHubService"/> object used to make chat room calls to the API.
        /// </summary>
        private readonly IChatRoomHubService _chatRoomHubService;

        /// <summary>
        /// A <see cref="IChatMessageHubService"/> object used to make chat messages calls to the API.
        /// </summary>
        private readonly IChatMessageHubService _chatMessageHubService;

        /// <summary>
        /// A <see cref="IUserHubService"/> object used to interact with the api regarding user data.
        /// </summary>
        private readonly IUserHubService _userHubService;

        /// <summary>
        /// A <see cref="ITargetHostEnvironmentService"/> object used to update target host environment data.
        /// </summary>
        private readonly ITargetHostEnvironmentService _targetHostEnvironmentService;

        /// <summary>
        /// A <see cref="IAppNavigationService"/> object used to handle navigation to specific pages.
        /// </summary>
        private readonly IAppNavigationService _appNavigationService;

        /// <summary>
        /// A <see cref="ISecureStorageService"/> object used to set and get available target host environment object from secure storage.
        /// </summary>
        private readonly ISecureStorageService _secureStorageService;

        /// <summary>
        ///  A <see cref="IFlyoutMenuService"/> object as a service for all flyout menu related functionality.
        /// </summary>
        private readonly IFlyoutMenuService _flyoutMenuService;

        #region Private Fields

        /// <summary>
        /// Event manager for the unread message count event.
        /// </summary>
        private readonly MvvmHelpers.WeakEventManager _refreshUnreadMessageCountEventManager = new MvvmHelpers.WeakEventManager();

        /// <summary>
        /// A logger object used to log outputs.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// A <see cref="PushNotificationData"/> object used to manage system push notification import data.
        /// </summary>
        private PushNotificationData _pushNotificationContext;

        /// <summary>
        /// Static dictionary used to host all available actions and their identifiers from our API.
        /// </summary>
        public static Dictionary<string, PushNotificationAction> ActionMappings = new Dictionary<string, PushNotificationAction>()
        {
            { "NewChatRoom", PushNotificationAction.NewChatRoom },
            { "NewMessage", PushNotificationAction.NewMessage }
        };
        #endregion Private Fields

        #region Events

        /// <summary>
        /// Event arises when the unread message count for targethostenvironments is updated.
        /// </summary>
        public event EventHandler<UpdateUnreadMessageCountEventArgs> RefreshUnreadMessageCountEvent
        {
            // Subscribers are held through the weak event manager, so a page or view model that
            // subscribes is not kept alive by this service alone.
            add => _refreshUnreadMessageCountEventManager.AddEventHandler(value);
            remove => _refreshUnreadMessageCountEventManager.RemoveEventHandler(value);
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PushNotificationActionService"/> class.
        /// </summary>
        /// <param name="chatRoomService">A <see cref="IChatRoomService"/> object used to interact with chat room data source.</param>
        /// <param name="chatRoomHubService">A <see cref="IChatRoomHubService"/> object used to make chat room calls to the API.</param>
        /// <param name="chatMessageHubService">A <see cref="IChatMessageHubService"/> object used to make chat messages calls to the API.</param>
        /// <param name="userHubService">A <see cref="IUserHubService"/> object used to interact with the api regarding user data.</param>
        /// <param name="targetHostEnvironmentService">A <see cref="ITargetHostEnvironmentService"/> object used to update target host environment data.</param>
        /// <param name="appNavigationService">A <see cref="IAppNavigationService"/> object used to handle navigation to specific pages.</param>
        /// <param name="secureStorageService">A <see cref="ISecureStorageService"/> object used to set and get available target host environment object from secure storage.</param>
        /// <param name="flyoutMenuService">A <see cref="IFlyoutMenuService"/> object used as a service for all the flyout related functionality.</param>
        /// <param name="sessionManager">A <see cref="SessionManager"/> object used to keep track of session details and loggedin state for the app.</param>
        public PushNotificationActionService(
            IChatRoomService chatRoomService,
            IChatRoomHubService chatRoomHubService,
            IChatMessageHubService chatMessageHubService,
            IUserHubService userHubService,
            ITargetHostEnvironmentService targetHostEnvironmentService,
            IAppNavigationService appNavigationService,
            ISecureStorageService secureStorageService,
            IFlyoutMenuService flyoutMenuService,
            SessionManager sessionManager
            )
        {
            // Every dependency is required; a null one throws here, so no later member needs its
            // own null check.
            _sessionManager = EnsureArg.IsNotNull(sessionManager);

            _chatRoomService = EnsureArg.IsNotNull(chatRoomService);
            _chatRoomHubService = EnsureArg.IsNotNull(chatRoomHubService);
            _chatMessageHubService = EnsureArg.IsNotNull(chatMessageHubService);
            _userHubService = EnsureArg.IsNotNull(userHubService);
            _targetHostEnvironmentService = EnsureArg.IsNotNull(targetHostEnvironmentService);
            _appNavigationService = EnsureArg.IsNotNull(appNavigationService);
            _secureStorageService = EnsureArg.IsNotNull(secureStorageService);
            _flyoutMenuService = EnsureArg.IsNotNull(flyoutMenuService);

            _logger = LoggingHelper.Log();
        }

        /// <summary>
        /// Validates whether the current page is within the right context for the received notification.
        /// </summary>
        /// <param name="targetIdentifier">A <see cref="string"/> representing the target of the push notification action.</param>
        /// <param name="chatRoomId">A <see cref="Guid"/> representing the chat room tied to the the push notification action.</param>
        /// <returns>A <see cref="Task{bool}"/> representing the result of the asynchronous operation. Returns false if the current page matches the notification's context, true otherwise.</returns>
        public async Task<bool> ShouldTriggerSystemAction(string targetIdentifier, Guid chatRoomId)
        {
            // A null or empty host identifier or an empty chat room id throws before any lookup is
            // made.
            EnsureArg.IsNotNullOrEmpty(targetIdentifier, nameof(targetIdentifier));
            EnsureArg.IsNotDefault(chatRoomId, nameof(chatRoomId));

            // Check if the push notification matches the current target host environment.
            bool isTargetHostCurrent = string.Equals(targetIdentifier, await _targetHostEnvironmentService.GetCurrentTargetHostIdentifierAsync());

            // Ensure the current page is either the RoomsPage or MessagesPage tied to the ChatRoomId.
            Page currentPage = PageUtilities.GetCurrentPage(Xamarin.Forms.Application.Current.MainPage);
            // When the binding context is not a MessagesPageViewModel, the null-conditional yields
            // null, which never equals a Guid, so the page counts as not matching.
            bool isCurrentMessagePage = currentPage is MessagesPage && (currentPage.BindingContext as MessagesPageViewModel)?.RoomId == chatRoomId;

            // Returns false only when the notification's host is the current one and the user is
            // on the rooms list or on this room's messages. For example, the same host on another
            // room's messages page returns true.
            return !(isTargetHostCurrent && (currentPage is RoomsPage || isCurrentMessagePage));
        }

        /// <summary>
        /// Performs automatic chat application specific push notification actions.
        /// </summary>
        /// <param name="pushNotificationContext">A <see cref="PushNotificationData"/> object containing all information regarding the data to import from server.</param>
        /// <returns>A <see cref="Task"/> representing the result of the asynchronous operation.</returns>
        public async Task TriggerSystemAction(PushNotificationData pushNotificationContext)
        {
            EnsureArg.IsNotNull(pushNotificationContext, nameof(pushNotificationContext));

            // Only a room already stored locally is patched; an unknown room is fetched whole from
            // the server instead.
            if (await _chatRoomService.ExistsAsync(pushNotificationContext.ChatRoomId))
            {
                // Chat room exists, set chat room unread count to unread count passed by the server.
                ChatRoom updateChatRoom = await _chatRoomService.GetAsync(pushNotificationContext.ChatRoomId);
                // The server's count replaces the local one rather than adding to it, so a
                // repeated notification does not inflate the count.
                updateChatRoom.UnreadMessageCount = pushNotificationContext.ChatRoomUnreadMessageCount;

                await _chatRoomService.UpdateAsync(updateChatRoom);
            }
            else
            {
                // Chat room does not exist, fetch chat rooms to add to local storage.
                await _chatRoomHubService.GetChatRoomsFromServerAsync(pushNotificationContext.TargetIdentifier);
            }

            // Count total number of unread messages, set and update target host environment unread message count.
            int totalUnreadMessageCount = await _targetHostEnvironmentService.CountUnreadMessages(pushNotificationContext.TargetIdentifier);
            // The total is counted after the room update above, so it already includes the count
            // just written.
            TargetHostEnvironment targetHostEnvironment = await _targetHostEnvironmentService.UpdateUnreadMessageCountAsync(pushNotificationContext.TargetIdentifier, totalUnreadMessageCount);

            // The event is raised only when the update returns an environment; a default result
            // raises nothing.
            if (targetHostEnvironment != default)
            {
                _refreshUnreadMessageCountEventManager.HandleEvent(this, new UpdateUnreadMessageCountEventArgs(targetHostEnvironment), nameof(RefreshUnreadMessageCountEvent));
            }
        }

        /// <summary>
        /// Performs automatic user interactive actions based on the received push notification.
        /// </summary>
        /// <param name="pushNotificationContext">A <see cref="PushNotificationData"/> object containing all information regarding the data to import from server.</param>
        /// <returns>A <see cref="Task"/> representing the result of the asynchronous operation.</returns>
        public async Task TriggerUserAction(PushNotificationData pushNotificationContext)
        {
            EnsureArg.IsNotNull(pushNotificationContext, nameof(pushNotificationContext));

            // The inactivity logout is awaited first; IsLoggedOut is consulted only when that
            // returns false.
            bool loggedOutCheck = await _sessionManager.LogoutForApiInactivityAsync() || _sessionManager.IsLoggedOut();

            // Register push notification context to manage processing when user logins.
            if (loggedOutCheck)
            {
                // Only one pending context is kept, so a newer notification received while logged
                // out replaces an earlier one. It stays until ClearPushNotificationContext is
                // called.
                _pushNotificationContext = pushNotificationContext;
                return;
            }

            // Navigation happens only when the refresh succeeded; a timeout or failure leaves the
            // user on the current page.
            if (await UpdatePushNotificationMessagesData(pushNotificationContext))
            {
                await NavigationHelpers.SetCurrentHostAndNavigateToMessagesPage(
                    pushNotificationContext.ChatRoomId,
                    pushNotificationContext.TargetIdentifier,
                    _appNavigationService,
                    _secureStorageService,
                    _targetHostEnvironmentService,
                    _flyoutMenuService);
            }
        }

        /// <summary>
        /// Refreshes local data while displaying a loading indicator.
        /// </summary>
        /// <param name="pushNotification">A <see cref="PushNotificationData"/> object containing information received on the push notification.</param>
        /// <returns>A <see cref="Task{bool}"/> that evaluates to the result of the operation.</returns>
        public async Task<bool> UpdatePushNotificationMessagesData(PushNotificationData pushNotification)
        {
            // Stays false on timeout or on any exception, so callers treat both as a failed
            // refresh.
            bool isDataUpdated = false;
            try
            {
                await PopupNavigation.Instance.PushAsync(new LoadingIndicatorPage());

                // Update data with a cancelation token to manage modal termination when API fails to respond timeously.
                isDataUpdated = await RunTaskWithCancellation(UpdateDataFromServer(pushNotification));
            }
            catch (TaskCanceledException)
            {
                // Handle the cancellation gracefully.
                _logger.LogDebug("UpdateDataFromServer task cancelled due to timeout.");
            }
            catch (Exception e)
            {
                ErrorManagementService.LogException(_logger, e, LogLevel.Error);
            }
            finally
            {
                // Runs on success, timeout and error alike, so the loading popup pushed above is
                // always dismissed.
                await PopupNavigation.Instance.PopAsync();
            }

            return isDataUpdated;
        }

        /// <summary>
        /// Gets the active push notification context.
        /// </summary>
        /// <returns>The current <see cref="PushNotificationData"/> object.</returns>
        public PushNotificationData GetPushNotificationContext() => _pushNotificationContext;

        /// <summary>
        /// Clears the active push notification context.
        /// </summary>
        public void ClearPushNotificationContext() => _pushNotificationContext = default;

        #region Private Methods

        /// <summary>
        /// Processes server requests to update and import data based on received push notification.
        /// </summary>
        /// <param name="pushNotification">A <see cref="PushNotificationData"/> object containing information received on the push notification regarding action, target and updated chat room.</param>
        /// <returns>A <see cref="Task{bool}"/> that evaluates to the result of the operation.</returns>
        private async Task<bool> UpdateDataFromServer(PushNotificationData pushNotification)
        {
            EnsureArg.IsNotNull(pushNotification, nameof(pushNotification));

            switch (pushNotification.ActionType)
            {
                case PushNotificationAction.NewChatRoom:
                    {
                        // A target identifier that does not parse as a Guid skips all server calls
                        // and ends in the false return below.
                        if (Guid.TryParse(pushNotification.TargetIdentifier, out _))
                        {
                            bool roomsUpdated = await _chatRoomHubService.GetChatRoomsFromServerAsync(pushNotification.TargetIdentifier);

                            // Users are fetched even when the room fetch reported failure; both
                            // results must be true for success.
                            bool usersUpdated = await _userHubService.GetUsersForChatRoom(pushNotification.TargetIdentifier, pushNotification.ChatRoomId);
                            return roomsUpdated && usersUpdated;
                        }
                    }
                    break;
                case PushNotificationAction.NewMessage:
                    {
                        if (Guid.TryParse(pushNotification.TargetIdentifier, out _))
                        {
                            bool chatRoomExists = await _chatRoomService.ExistsAsync(pushNotification.ChatRoomId);

                            if (!chatRoomExists)
                            {
                                // The existence flag is replaced by the fetch result, so a failed
                                // room fetch makes the whole update fail.
                                chatRoomExists = await _chatRoomHubService.GetChatRoomsFromServerAsync(pushNotification.TargetIdentifier);
                            }

                            // Messages are fetched whether or not the room could be found or
                            // fetched.
                            bool messagesUpdated = (await _chatMessageHubService.GetChatMessagesAsync(pushNotification.ChatRoomId, pushNotification.TargetIdentifier)).Success;

                            return chatRoomExists && messagesUpdated;
                        }
                    }
                    break;
            }

            // Reached for any action type other than the two handled, and for a non-Guid target
            // identifier.
            return false;
        }

        /// <summary>
        /// Used to manage and terminate a task after 10 seconds.
        /// </summary>
        /// <param name="task">The <see cref="Task{bool}"/> to run with a timeout.</param>
        /// <returns>A <see cref="Task{bool}"/> that evaluates to the result of the operation.</returns>
        private async Task<bool> RunTaskWithCancellation(Task<bool> task)
        {
            // The source starts counting at creation and cancels itself after
            // MaxLoadingIndicatorDurationMilliseconds.
            using (var cancellationTokenSource = new CancellationTokenSource(AppConstants.MaxLoadingIndicatorDurationMilliseconds))
            {
                var taskCompletionSource = new TaskCompletionSource<bool>();

                // TrySetCanceled is a no-op if the completion source was already completed, so a
                // cancel that fires late does nothing.
                cancellationTokenSource.Token.Register(() => taskCompletionSource.TrySetCanceled());

                // WhenAny returns whichever task finished first; the second await yields its
                // result or rethrows. A timeout surfaces as TaskCanceledException, and errors from
                // the update propagate as they are.
                return await await Task.WhenAny(task, taskCompletionSource.Task);
            }
        }
        #endregion Private Methods
    }
}
