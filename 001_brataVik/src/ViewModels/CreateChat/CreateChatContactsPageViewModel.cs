/*
 * Lets the user pick contacts and invitee emails for a chat that does not exist yet. Both lists
 * are loaded from the "createchatdata" navigation data in Initialize, edited only in memory
 * through the base class, and written back into that data when the page is left.
 */
using System.Threading.Tasks;
using brataVik.DTO.Navigation;
using brataVik.ViewModels.EditChat;
using Prism.Navigation;
using Xamarin.Forms.Internals;
using IHubApiService = brataVik.Services.Interfaces.IHubApiService;

namespace brataVik.ViewModels.CreateChat
{
    public class CreateChatContactsPageViewModel : BaseContactEditPageViewModel
    {
        public ChatRoomCreateNavigationData ChatRoomCreateData { get; set; }

        public CreateChatContactsPageViewModel(
            Services.Interfaces.IAppNavigationService appNavigationService,
            Services.Interfaces.IDialogService dialogService,
            IHubApiService hubApiService,
            Services.Interfaces.ISecureStorageService secureStorageService)
            : base(dialogService, hubApiService, secureStorageService, appNavigationService)
        {
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            ChatRoomCreateData = parameters.GetValue<ChatRoomCreateNavigationData>("createchatdata");

            ChatRoomCreateData?.Contacts?.ForEach(x => { Contacts.Add(x); });
            ChatRoomCreateData?.Invitees?.ForEach(x => { Invitees.Add(x); });
        }

        /// <summary>
        /// Adds the address returned by CheckInviteeEmail rather than the argument, and a null
        /// result adds nothing. IsBusy is cleared on both paths.
        /// </summary>
        protected override async Task AddChatRoomInvitee(string invitee)
        {
            var inviteEmail = await CheckInviteeEmail();
            if (inviteEmail is not null)
            {
                await base.AddChatRoomInvitee(inviteEmail);
            }

            IsBusy = false;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Skipped when the parameters already hold the chat data.
            if (!parameters.ContainsKey("createchatdata"))
            {
                ChatRoomCreateData ??= new ChatRoomCreateNavigationData();
                // Fresh lists are built from the page's collections, so contacts or invitees
                // removed on this page are dropped from the data as well.
                ChatRoomCreateData.Contacts = new();
                ChatRoomCreateData.Invitees = new();

                Contacts.ForEach(x =>
                {
                    x.UserName = x.UserName;
                    ChatRoomCreateData.Contacts.Add(x);
                });
                Invitees.ForEach(x => { ChatRoomCreateData.Invitees.Add(x); });

                parameters.Add("createchatdata", ChatRoomCreateData);
            }
        }
    }
}
