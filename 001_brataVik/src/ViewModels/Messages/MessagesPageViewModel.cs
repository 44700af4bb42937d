/*
 * Shows one chat room's messages in two forms: a flat Messages list in arrival order, and
 * GroupedMessages, which holds the same messages bucketed by local calendar date for the view. On
 * appearing it loads stored messages if the room changed, refreshes room details, subscribes to
 * hub events and starts a background refresh; disappearing or being destroyed resets the shared
 * cancellation token and unsubscribes. Sent and received messages all pass through AddNewMessage,
 * which adds each Id once. Every edit to the collections runs on the main thread under one static
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.DTO;
using brataVik.DTO.Navigation;
using brataVik.Models;
using brataVik.Services;
using brataVik.Services.Interfaces;
using brataVik.Validation;
using brataVik.Views;
using brataVik.Views.EditChat;
using brataVik.Views.Messages;
using MvvmHelpers;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace brataVik.ViewModels.Messages
{
    public class MessagesPageViewModel : BaseViewModel
    {
        public MessagesPageViewModel(IAppNavigationService appNavigationService, IMessagesPageService messagePageService, IChatMessageHubService chatMessageHubService, IDialogService dialogService)
            : base(appNavigationService)
        {
            _messagePageService = EnsureArg.IsNotNull(messagePageService, nameof(messagePageService));
            _chatMessageHubService = EnsureArg.IsNotNull(chatMessageHubService, nameof(chatMessageHubService));
            _dialogService = EnsureArg.IsNotNull(dialogService, nameof(dialogService));

            Messages = new List<ChatMessage>();
            GroupedMessages = new ObservableRangeCollection<ChatMessageGroup>();

            AddMessageCommand = new Command(async () => { await SaveNewMessage(); });
            NavigateToChatCommandSearch = new Command(async () => { await AppNavigationService.NavigateToAsync<ChatCommandPage, ChatRoomNavigationData>(NavigationData); });
            NavigateToRoomDetailPageCommand = new Command(async () => { await AppNavigationService.NavigateToAsync<RoomDetailPage, ChatRoomNavigationData>(NavigationData); });
            ValidateMessageLengthCommand = new Command<TextChangedEventArgs>(ValidateMessageLength);
        }

        private readonly IMessagesPageService _messagePageService;
        private readonly IChatMessageHubService _chatMessageHubService;
        private readonly IDialogService _dialogService;

        private string _message;
        private int _chatMembersCount;
        private bool _isChatCommandVisible;

        public ChatRoom CurrentRoom { get; set; }

        public ChatRoomNavigationData NavigationData { get; set; }

        /// <summary>
        /// This reads NavigationData, so Initialize or OnNavigatedTo must have set it before RoomId
        /// is used.
        /// </summary>
        public Guid RoomId => NavigationData.RoomId;

        public Guid? ChatCommandId => NavigationData.CommandId;

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public int ChatMembersCount
        {
            get => _chatMembersCount;
            set => SetProperty(ref _chatMembersCount, value);
        }

        public bool IsChatCommandVisible
        {
            get => _isChatCommandVisible;
            set => SetProperty(ref _isChatCommandVisible, value);
        }

        public List<ChatMessage> Messages { get; set; }

        public ObservableRangeCollection<ChatMessageGroup> GroupedMessages { get; set; }

        public Command AddMessageCommand { get; }

        public Command ScrollDownCommand { get; set; }

        public Command NavigateToChatCommandSearch { get; }

        public Command NavigateToRoomDetailPageCommand { get; }

        public Command<TextChangedEventArgs> ValidateMessageLengthCommand { get; }

        public const int MaxMessageLength = 500;

        /// <summary>
        /// The lock is static, so it is shared by every instance of this view model. It guards both
        /// Messages and GroupedMessages against event handlers and UI callbacks editing them at the
        /// same time.
        /// </summary>
        private static readonly object MessagesCollectionLock = new object();

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            NavigationData = parameters.GetValue<ChatRoomNavigationData>("roomdata");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // When parameters is empty, the NavigationData set earlier is kept.
            if (parameters.Any())
            {
                NavigationData = parameters.GetValue<ChatRoomNavigationData>("roomdata");

                // StopPageRefresh clears CommandId, so this fills the message box only on the
                // navigation that carried a command.
                if (NavigationData.CommandId.HasValue)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await PutCommandIntoMessageBox();
                    });
                }
            }
        }

        public override void Destroy()
        {
            base.Destroy();

            StopPageRefresh();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            StopPageRefresh();
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            var currentRoomId = RoomId;

            // For an empty room id nothing is loaded and no refresh is started.
            if (currentRoomId == Guid.Empty)
            {
                return;
            }

            // Stored messages are reloaded only when the room differs from the one already loaded.
            // Returning to the same room keeps the existing lists and relies on the refresh to
            // append new messages.
            if (CurrentRoom?.Id != currentRoomId)
            {
                await InitializeMessagesData(currentRoomId);
            }

            // This must come before StartPageRefresh, because StartRefreshChatMessages reads
            // CurrentRoom.Id, which this call assigns.
            await RefreshChatDetailsAsync(currentRoomId);

            StartPageRefresh();

            // Scroll to bottom of the chat
            ScrollDownCommand.Execute(null);
        }

        public void StopPageRefresh()
        {
            // Reset cancellation token to stop refreshing once leaving the page
            ChatMessageHubService.ResetCancellationToken();

            UnregisterEvents();

            // So if user navigates to a new page, when we come back to messages page it doesnt trigger putting an daldanex command into the text box
            NavigationData.CommandId = null;
        }

        public void StartPageRefresh()
        {
            // Handlers are attached before the refresh loop starts, so any event the loop raises
            // reaches this page.
            ChatMessageHubService.ResetCancellationToken();
            RegisterEvents();
            StartRefreshChatMessages();
        }

        public async Task RefreshChatDetailsAsync(Guid roomId)
        {
            // Members are fetched before the count is read. CurrentRoom is then replaced with the
            // stored room, so Title and command visibility follow the latest data.
            await _messagePageService.FetchChatRoomUsers(roomId);
            this.ChatMembersCount = await _messagePageService.GetMemberCountAsync(roomId);
            this.CurrentRoom = await _messagePageService.GetChatRoomAsync(roomId);
            this.Title = this.CurrentRoom.Title;
            // The chat command button is shown only for rooms that have an associated case id.
            this.IsChatCommandVisible = this.CurrentRoom.AssociatedCaseId != null;
        }

        public async Task InitializeMessagesData(Guid roomId)
        {
            EnsureArg.IsNotDefault(roomId, nameof(roomId));

            // Clearing GroupedMessages as well makes the later GroupMessagesInitialize call
            // rebuild every date group from the reloaded list.
            lock (MessagesCollectionLock)
            {
                Messages.Clear();
                GroupedMessages.Clear();
            }

            await UpdateDataFromLocal(roomId);
        }

        public async Task UpdateDataFromLocal(Guid roomId)
        {
            var existingMessages = await _messagePageService.GetMessagesFromLocalAsync(roomId);

            await AddNewMessages(existingMessages);
        }

        private void RegisterEvents()
        {
            _chatMessageHubService.RefreshChatMessagesPageEvent += OnRefreshMessagesPage;
            _chatMessageHubService.AddChatMessageEvent += OnAddChatMessageComplete;
            _chatMessageHubService.InvalidChatRoomEvent += OnInvalidChatRoomError;
        }

        private void StartRefreshChatMessages()
        {
            try
            {
                // ** Awaiting this here in non async thread will block the UI **//
#pragma warning disable CS4014
                Task.Run(() => _chatMessageHubService.RefreshChatMessagesAsync(CurrentRoom.Id, ChatMessageHubService.CancellationTokenSource.Token)).ConfigureAwait(false);
#pragma warning restore CS4014
            }
            catch (OperationCanceledException)
            {
                //NOOP - This task being cancelled is used to stop the refresh background service from running for this page
            }
        }

        private void UnregisterEvents()
        {
            _chatMessageHubService.RefreshChatMessagesPageEvent -= OnRefreshMessagesPage;
            _chatMessageHubService.AddChatMessageEvent -= OnAddChatMessageComplete;
            _chatMessageHubService.InvalidChatRoomEvent -= OnInvalidChatRoomError;
        }

        private async void OnRefreshMessagesPage(object sender, EventArgs eventArgs)
        {
            Guid? latestMessageId;
            // Only the Id of the last message is read under the lock. The query that follows runs
            // outside it, so the lock is never held across an await; an empty list gives a null
            // Id.
            lock (MessagesCollectionLock)
            {
                latestMessageId = Messages?.LastOrDefault()?.Id;
            }

            var currentRoomId = CurrentRoom?.Id;

            // The event is ignored until a room has been loaded.
            if (currentRoomId.HasValue == false)
            {
                return;
            }

            var messages = await _messagePageService.GetNewMessagesAsync(currentRoomId.Value, latestMessageId);

            await AddNewMessages(messages);
        }

        private async void OnAddChatMessageComplete(object sender, AddChatMessageApiEventArgs eventArgs)
        {
            // On success, the messages after LatestMessageId are fetched, and the placeholder is
            // passed along so it is removed before they are added. On failure, the placeholder
            // stays in the list and is marked as failed.
            if (eventArgs.Success)
            {
                var latestMessages = await _messagePageService.GetNewMessagesAsync(CurrentRoom.Id, eventArgs.LatestMessageId);

                await AddNewMessages(latestMessages, eventArgs.PlaceholderChatMessage);
            }
            else
            {
                await MarkUnsavedMessage(eventArgs.PlaceholderChatMessage);
            }
        }

        private async void OnInvalidChatRoomError(object sender, EventArgs eventArgs)
        {
            // An invalid room clears the navigation stack and lands on RoomsPage, and this is done
            // on the main thread.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Navigate back to chat rooms page
                await AppNavigationService.ResetStackAndNavigateToAsync<RoomsPage>();
            });
        }

        private async Task SaveNewMessage()
        {
            // Text that is empty or only whitespace is not sent.
            if (string.IsNullOrWhiteSpace(Message))
            {
                return;
            }

            IsBusy = true;

            // The text is copied and the box is cleared before any await, so the box empties at
            // once and typing during the send is kept.
            var text = Message;
            Message = string.Empty;

            var newMessage = await _messagePageService.GetInProgressMessageAsync(CurrentRoom.Id, text);

            // The in-progress placeholder is shown before sending. IsBusy covers only building and
            // adding the placeholder, not the send itself.
            await AddUnsavedMessage(newMessage);

            IsBusy = false;

            // The outcome comes back through AddChatMessageEvent, which is handled by
            // OnAddChatMessageComplete.
            await _chatMessageHubService.SendChatMessageAsync(roomId: CurrentRoom.Id, newMessage);
        }

        private async Task AddUnsavedMessage(ChatMessage chatMessage)
        {
            EnsureArg.IsNotNull(chatMessage, nameof(chatMessage));

            await AddNewMessage(chatMessage);
            // AddNewMessage places a message into a group only once groups exist. In a room with
            // no messages yet, this call builds the first group.
            await GroupMessagesInitialize();

            ScrollDownCommand?.Execute(null);
        }

        private async Task MarkUnsavedMessage(ChatMessage placeholderMessage)
        {
            EnsureArg.IsNotNull(placeholderMessage, nameof(placeholderMessage));

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                lock (MessagesCollectionLock)
                {
                    var tempMessage = Messages.FirstOrDefault(x => x.Id == placeholderMessage.Id);
                    if (tempMessage != null)
                    {
                        // The flags are set on the instance stored in Messages. The group entry is
                        // then removed and that instance is appended, so the failed message moves
                        // to the end of its group; for example, it goes from position 2 of a
                        // 5-message group to position 5.
                        tempMessage.SaveFailed = true;
                        tempMessage.IsSendInProgress = false;
                        tempMessage.IsInProgressDaldanexCommandRequest = false;
                        var tempChatMessageGroupDate = placeholderMessage.CreatedOnLocal.Date;
                        var tempChatMessageGroupDateIndex = GroupedMessages.IndexOf(x => x.GroupDate == tempChatMessageGroupDate);

                        if (tempChatMessageGroupDateIndex >= 0)
                        {
                            var tempChatMessageGroup = GroupedMessages[tempChatMessageGroupDateIndex];

                            var existingTempGroupMessageIndex = tempChatMessageGroup.IndexOf(x => x.Id == placeholderMessage.Id);
                            if (existingTempGroupMessageIndex >= 0)
                            {
                                tempChatMessageGroup.RemoveAt(existingTempGroupMessageIndex);
                            }

                            tempChatMessageGroup.Add(tempMessage);
                            // Assigning the group back to its index raises a Replace notification
                            // on the collection, so the view redraws that group.
                            GroupedMessages[tempChatMessageGroupDateIndex] = tempChatMessageGroup;
                        }
                    }
                }
            });
        }

        private async Task RemoveTemporaryMessage(ChatMessage placeholderMessage)
        {
            // Refresh batches pass no placeholder, so in that case removal does nothing.
            if (placeholderMessage == null)
            {
                return;
            }

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                lock (MessagesCollectionLock)
                {
                    var tempMessageIndex = Messages.IndexOf(x => x.Id == placeholderMessage.Id);
                    if (tempMessageIndex >= 0)
                    {
                        Messages.RemoveAt(tempMessageIndex);
                    }

                    var tempChatMessageGroupDate = placeholderMessage.CreatedOnLocal.Date;
                    // The placeholder's group is found by its local creation date, the same key
                    // AddNewMessage uses.
                    var tempChatMessageGroupDateIndex = GroupedMessages.IndexOf(x => x.GroupDate == tempChatMessageGroupDate);

                    if (tempChatMessageGroupDateIndex >= 0)
                    {
                        var tempChatMessageGroup = GroupedMessages[tempChatMessageGroupDateIndex];

                        tempMessageIndex = tempChatMessageGroup.IndexOf(x => x.Id == placeholderMessage.Id);
                        if (tempMessageIndex >= 0)
                        {
                            tempChatMessageGroup.RemoveAt(tempMessageIndex);
                        }

                        GroupedMessages[tempChatMessageGroupDateIndex] = tempChatMessageGroup;
                    }
                }
            });
        }

        // Added to avoid changing collection unexpectedly which would raise an exception
        private async Task AddNewMessages(IEnumerable<ChatMessage> messages, ChatMessage placeholderMessage = null)
        {
            EnsureArg.IsNotNull(messages, nameof(messages));

            // The placeholder is removed first. Each message is then added, and any Id already in
            // Messages is skipped.
            await RemoveTemporaryMessage(placeholderMessage);

            foreach (var message in messages)
            {
                await AddNewMessage(message);
            }

            // This will need to be modified if we want to add more messages to group than just date wise groups.
            await GroupMessagesInitialize();

            ScrollDownCommand?.Execute(null);
        }

        private async Task AddNewMessage(ChatMessage message)
        {
            EnsureArg.IsNotNull(message, nameof(message));

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                lock (MessagesCollectionLock)
                {
                    // A message with an Id already present is ignored, so a message returned by
                    // both the refresh and the completion event appears once.
                    if (Messages.All(x => x.Id != message.Id))
                    {
                        Messages.Add(message);

                        // While there are no groups, the message goes only into Messages and
                        // GroupMessagesInitialize builds the groups later. Otherwise, a message
                        // for a new date such as D2 gets a new group at the end, and a message for
                        // an existing date D1 is appended to D1's group.
                        if (GroupedMessages.Any())
                        {
                            var currentMessageGroupDate = message.CreatedOnLocal.Date;
                            if (GroupedMessages.All(x => x.GroupDate != currentMessageGroupDate))
                            {
                                GroupedMessages.Add(new ChatMessageGroup(currentMessageGroupDate, new List<ChatMessage> { message }));
                            }
                            else
                            {
                                var index = GroupedMessages.IndexOf(x => x.GroupDate == currentMessageGroupDate);
                                var messageGroup = GroupedMessages[index];

                                messageGroup.Add(message);
                                // Reassigning the group raises a Replace notification so the view
                                // picks up the appended message.
                                GroupedMessages[index] = messageGroup;
                            }
                        }
                    }
                }
            });
        }

        private async Task GroupMessagesInitialize()
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                lock (MessagesCollectionLock)
                {
                    // Groups are built only when none exist. Messages are sorted by UTC creation
                    // time, bucketed by local date, and all groups are added in one range
                    // operation.
                    if (!GroupedMessages.Any())
                    {
                        GroupedMessages.AddRange(Messages.OrderBy(x => x.CreatedOnUtc)
                            .GroupBy(x => x.CreatedOnLocal.Date)
                            .ToDictionary(x => x.Key, y => y.ToList())
                            .Select(x => new ChatMessageGroup(x.Key, x.Value)),
                            NotifyCollectionChangedAction.Add);
                    }
                }
            });
        }

        private async Task PutCommandIntoMessageBox()
        {
            if (ChatCommandId.HasValue)
            {
                //Fetch ChatCommand based on Id and apply to messageBox
                var commandText = await _messagePageService.GetChatCommandTextAsync(ChatCommandId.Value);
                // The command text is put in the box with a leading slash.
                Message = "/" + commandText;
            }
        }

        private void ValidateMessageLength(TextChangedEventArgs args)
        {
            // Text over 500 characters is cut to its first 500; a 503-character paste keeps the
            // first 500. The error dialog is not awaited, so this method returns before the user
            // dismisses it.
            if (args?.NewTextValue?.Length > MaxMessageLength)
            {
                Message = Message.Substring(0, MaxMessageLength);

                _dialogService.ShowErrorAsync("Message Length Exceeded", $"Cannot exceed {MaxMessageLength} Max Characters",
                    "OK");
            }
        }
    }
}
