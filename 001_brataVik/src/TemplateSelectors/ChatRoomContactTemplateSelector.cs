/*
 * Picks a chat room list template. Items that are not a Contact get the invitee template. A
 * contact gets the owner template if it created the room and the member template if it did not.
 */
using Xamarin.Forms;
using brataVik.Models;

namespace brataVik.TemplateSelectors
{
    public class ChatRoomContactTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ChatRoomMemberTemplate { get; set; }
        public DataTemplate ChatRoomOwnerTemplate { get; set; }
        public DataTemplate ChatRoomInviteeTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A null item gets no template.
            if (item == null)
                return null;

            if (!(item is Contact contact))
                return ChatRoomInviteeTemplate;

			if (!contact.IsRoomCreator)
				return ChatRoomMemberTemplate;

			return ChatRoomOwnerTemplate;
		}
	}
}
