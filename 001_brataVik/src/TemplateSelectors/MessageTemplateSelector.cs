/*
 * Picks the view for a chat message. Messages from the current user use the outgoing template,
 * messages with no user id use the system template, and all others use the incoming template. The
 * three templates are built once in the constructor and reused for every item.
 */
using Xamarin.Forms;
using brataVik.Models;
using brataVik.Templates;
using System;

namespace brataVik.TemplateSelectors
{
    public class MessageTemplateSelector : DataTemplateSelector
    {
        DataTemplate IncomingTextMessageTemplate { get; }
        DataTemplate OutgoingTextMessageTemplate { get; }
        DataTemplate SystemUserMessageTemplate { get; }

        public MessageTemplateSelector()
        {
            IncomingTextMessageTemplate = new DataTemplate(typeof(IncomingTextMessageTemplate));
            OutgoingTextMessageTemplate = new DataTemplate(typeof(OutgoingTextMessageTemplate));
            SystemUserMessageTemplate = new DataTemplate(typeof(SystemUserMessageTemplate));
        }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item == null)
                return null;

            // Any item that is not null and not a ChatMessage throws.
            if (!(item is ChatMessage chatMessage))
                throw new ArgumentNullException("message");

            // The sender check runs first, so a message from the current user that has no user id
            // still gets the outgoing template.
            if (chatMessage.IsSentByCurrentUser)
                return OutgoingTextMessageTemplate;

            if (!chatMessage.UserId.HasValue)
                return SystemUserMessageTemplate;

            return IncomingTextMessageTemplate;
        }
    }
}
