/*
 * A reusable view whose state comes entirely from bindable properties that a parent page or view
 * model supplies: search text, contact lists, invitees, busy and error flags, and commands. The
 * class holds no logic of its own over that data. Its only behaviour is to turn a selection change
 * in the contact search results into a call to AddSelectedContactCommand. Adding, removing and
 * searching are all done by whatever commands the binding source provides.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace brataVik.Controls
{
    public partial class ChatMembersAddRemoveView : ContentView
    {
        /// <summary>
        /// Two-way, so text entered in the view is written back to whatever the property is bound
        /// to. Every other property here is one-way, flowing only from the binding source into the
        /// view.
        /// </summary>
        public static BindableProperty SearchQueryProperty = BindableProperty.Create(nameof(SearchQuery), typeof(string), typeof(ChatMembersAddRemoveView), null, BindingMode.TwoWay);
        public static BindableProperty SearchContactsCommandProperty = BindableProperty.Create(nameof(SearchContactsCommand), typeof(System.Windows.Input.ICommand), typeof(ChatMembersAddRemoveView), null, BindingMode.OneWay);
        public static BindableProperty ShowNoSearchResultsMessageProperty = BindableProperty.Create(nameof(ShowNoSearchResultsMessage), typeof(bool), typeof(ChatMembersAddRemoveView), null, BindingMode.OneWay);
        public static BindableProperty MatchedContactsProperty = BindableProperty.Create(nameof(MatchedContacts), typeof(ObservableCollection<Models.Contact>), typeof(ChatMembersAddRemoveView), null, BindingMode.OneWay);
        public static BindableProperty ContactsProperty = BindableProperty.Create(nameof(Contacts), typeof(ObservableCollection<Models.Contact>), typeof(ChatMembersAddRemoveView), null, BindingMode.OneWay);
        public static BindableProperty InviteesProperty = BindableProperty.Create(nameof(Invitees), typeof(ObservableCollection<string>), typeof(ChatMembersAddRemoveView), null, BindingMode.OneWay);
        public static BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(ChatMembersAddRemoveView), null, BindingMode.OneWay);
        public static BindableProperty AddSelectedContactCommandProperty = BindableProperty.Create(nameof(AddSelectedContactCommand), typeof(System.Windows.Input.ICommand), typeof(ChatMembersAddRemoveView), null, BindingMode.OneWay);
        public static BindableProperty RemoveSelectedContactCommandProperty = BindableProperty.Create(nameof(RemoveSelectedContactCommand), typeof(System.Windows.Input.ICommand), typeof(ChatMembersAddRemoveView), null, BindingMode.OneWay);
        public static BindableProperty AddChatRoomInviteeCommandProperty = BindableProperty.Create(nameof(AddChatRoomInviteeCommand), typeof(System.Windows.Input.ICommand), typeof(ChatMembersAddRemoveView), null, BindingMode.OneWay);
        public static BindableProperty RemoveSelectedInviteeCommandProperty = BindableProperty.Create(nameof(RemoveSelectedInviteeCommand), typeof(System.Windows.Input.ICommand), typeof(ChatMembersAddRemoveView), null, BindingMode.OneWay);
        public static BindableProperty IsErrorProperty = BindableProperty.Create(nameof(IsError), typeof(bool), typeof(ChatMembersAddRemoveView), null, BindingMode.OneWay);
        /// <summary>
        /// IsError and ErrorMessages are separate bindable values with no link between them in this
        /// class, so whatever sets one must set the other to keep them in agreement.
        /// </summary>
        public static BindableProperty ErrorMessagesProperty = BindableProperty.Create(nameof(ErrorMessages), typeof(string[]), typeof(ChatMembersAddRemoveView), null, BindingMode.OneWay);

        /// <summary>
        /// Each CLR property is only a typed wrapper over GetValue and SetValue on its static
        /// BindableProperty, which is what bindings go through. The cast in the getter must match
        /// the type given to BindableProperty.Create, so changing one means changing both.
        /// </summary>
        public string SearchQuery
        {
            get => (string)GetValue(SearchQueryProperty);
            set => SetValue(SearchQueryProperty, value);
        }

        public System.Windows.Input.ICommand SearchContactsCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(SearchContactsCommandProperty);
            set => SetValue(SearchContactsCommandProperty, value);
        }

        public bool ShowNoSearchResultsMessage
        {
            get => (bool)GetValue(ShowNoSearchResultsMessageProperty);
            set => SetValue(ShowNoSearchResultsMessageProperty, value);
        }

        public bool IsError
        {
            get => (bool)GetValue(IsErrorProperty);
            set => SetValue(IsErrorProperty, value);
        }

        public string[] ErrorMessages
        {
            get => (string[])GetValue(ErrorMessagesProperty);
            set => SetValue(ErrorMessagesProperty, value);
        }

        public ObservableCollection<Models.Contact> MatchedContacts
        {
            get => (ObservableCollection<Models.Contact>)GetValue(MatchedContactsProperty);
            set => SetValue(MatchedContactsProperty, value);
        }

        public ObservableCollection<Models.Contact> Contacts
        {
            get => (ObservableCollection<Models.Contact>)GetValue(ContactsProperty);
            set => SetValue(ContactsProperty, value);
        }

        public ObservableCollection<string> Invitees
        {
            get => (ObservableCollection<string>)GetValue(InviteesProperty);
            set => SetValue(InviteesProperty, value);
        }

        public System.Windows.Input.ICommand AddSelectedContactCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(AddSelectedContactCommandProperty);
            set => SetValue(AddSelectedContactCommandProperty, value);
        }

        public System.Windows.Input.ICommand RemoveSelectedContactCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(RemoveSelectedContactCommandProperty);
            set => SetValue(RemoveSelectedContactCommandProperty, value);
        }

        public System.Windows.Input.ICommand AddChatRoomInviteeCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(AddChatRoomInviteeCommandProperty);
            set => SetValue(AddChatRoomInviteeCommandProperty, value);
        }

        public System.Windows.Input.ICommand RemoveSelectedInviteeCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(RemoveSelectedInviteeCommandProperty);
            set => SetValue(RemoveSelectedInviteeCommandProperty, value);
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        /// <summary>
        /// InitializeComponent loads the companion XAML, creating the child elements and attaching
        /// event handlers such as the selection handler below. It must run before any named child
        /// element is used.
        /// </summary>
        public ChatMembersAddRemoveView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards a selection in the search-results list to AddSelectedContactCommand, which does
        /// the actual adding. The view never edits Contacts or Invitees itself; those change only
        /// through the bound commands.
        /// </summary>
        void ContactSearchResults_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first entry of CurrentSelection is used, so any further selected items are
            // ignored. The item is passed to the command as a plain object without a cast.
            object selected = e.CurrentSelection[0];
            AddSelectedContactCommand.Execute(selected);
        }
    }
}
