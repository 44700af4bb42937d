/*
 * Picks the list template for a chat command search result. A result whose command id is the empty
 * Guid counts as having no match.
 */
using Xamarin.Forms;

namespace brataVik.TemplateSelectors
{
	public class ChatCommandSearchResultTemplateSelector : DataTemplateSelector
    {
		public DataTemplate NoneMatchedResultTemplate { get; set; }
		public DataTemplate MatchedResultTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate (object item, BindableObject container)
        {
			// The cast expects every item to be a ChatCommandSearchResult, and any other type
			// throws here.
			if (((Models.ChatCommandSearchResult)item).CommandId == System.Guid.Empty)
				return NoneMatchedResultTemplate;

			return MatchedResultTemplate;
		}
	}
}
