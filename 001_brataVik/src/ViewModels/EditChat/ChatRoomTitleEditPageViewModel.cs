/*
 * Edits a chat room's title, which is held in a validatable wrapper with two rules: it must be
 * present and it must be at most 30 characters. Saving validates the title, sends it through the
 * hub API and, only if the response is not an error, writes it to the local room store and
 * navigates back. PopulateChatRoom must run before SaveChatRoomTitle, because saving reads
 * CurrentRoom and only PopulateChatRoom assigns it.
 */
using System;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.DTO.Navigation;
using brataVik.Models;
using brataVik.Services.Interfaces;
using brataVik.Validation;
using Prism.Navigation;
using Xamarin.Forms;

namespace brataVik.ViewModels.EditChat
{
    public class ChatRoomTitleEditPageViewModel : BaseViewModel
    {
        private readonly IChatRoomService _chatService;
        private readonly IHubApiService _hubApiService;

        private ValidatableObject<string> _chatTitle;
        private bool? _isValid;

        public ChatRoomNavigationData NavigationData { get; set; }

        private ChatRoom CurrentRoom { get; set; }

        public ValidatableObject<string> ChatTitle
        {
            get => _chatTitle;
            set => SetProperty(ref _chatTitle, value);
        }

        public bool? IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        /// <summary>
        /// Each read of this property builds a new Command, and its action discards the bool that
        /// ValidateChatTitle returns.
        /// </summary>
        public Command ValidateChatTitleCommand
        {
            get
            {
                return new Command(() => ValidateChatTitle());
            }
        }

        public Command UpdateChatTitleCommand { get; private set; }

        //CONSTRUCTOR
        public ChatRoomTitleEditPageViewModel(IAppNavigationService appNavigationService, IChatRoomService chatService, IHubApiService hubApiService) : base(appNavigationService)
        {
            _hubApiService = EnsureArg.IsNotNull(hubApiService, nameof(hubApiService));

            _chatService = EnsureArg.IsNotNull(chatService, nameof(chatService));

            _chatTitle = new ValidatableObject<string>();

            UpdateChatTitleCommand = new Command(async () => await SaveChatRoomTitle());
            // The rules are attached to the instance created just above, so assigning a new object
            // through the ChatTitle setter later would leave the new object with no rules.
            AddValidations();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            NavigationData = parameters.GetValue<ChatRoomNavigationData>("roomdata");
        }

        public async Task SaveChatRoomTitle()
        {
            this.IsValid = this.Validate();

            // The server call is skipped when validation fails or when the title is unchanged.
            // string.Equals compares ordinally, so a change in letter case alone counts as a
            // change.
            if (this.IsValid.Value && !CurrentRoom.Title.Equals(this.ChatTitle.Value))
            {
                var response = await _hubApiService.UpdateChatRoomTitle(CurrentRoom.Id, this.ChatTitle.Value);

                HandleResponse(response);

                // IsError is read after HandleResponse has processed the response, so a failed
                // update leaves the local room and the page unchanged.
                if (!this.IsError)
                {
                    // The local copy is updated only after the server accepted the new title.
                    CurrentRoom.Title = this.ChatTitle.Value;

                    await _chatService.UpdateAsync(CurrentRoom);
                    await AppNavigationService.GoBackAsync();
                }
            }
        }

        public async Task PopulateChatRoom(Guid roomId)
        {
            CurrentRoom = await _chatService.GetAsync(roomId);
            this.ChatTitle.Value = CurrentRoom.Title;
            this.Title = ChatTitle.Value;
        }

        public bool Validate()
        {
            return ValidateChatTitle();
        }

        private void AddValidations()
        {
            _chatTitle.ValidationRules.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Chat Title is required."
            });

            _chatTitle.ValidationRules.Add(new MaxCharacterLengthRule<string>(30)
            {
                ValidationMessage = "Chat title must be 30 characters or less."
            });
        }

        private bool ValidateChatTitle()
        {
            return _chatTitle.Validate();
        }
    }
}
