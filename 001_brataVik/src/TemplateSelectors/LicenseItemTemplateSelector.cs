/*
 * Picks a license list template by checking, in order, for blank line text, then the first item,
 * then the second item, and falls back to the regular template.
 */
using Xamarin.Forms;
using brataVik.DTO;

namespace brataVik.TemplateSelectors
{
    public class LicenseItemTemplateSelector : DataTemplateSelector
    {
		public DataTemplate FirstItemTemplate { get; set; }
        public DataTemplate SecondItemTemplate { get; set; }
        public DataTemplate RegularItemTemplate { get; set; }
        public DataTemplate EmptyItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item == null)
                return null;

            // Items that are not a LicenseItem get no template, the same as null.
            if (!(item is LicenseItem licenseItem))
                return null;

            // This check runs before the position flags, so an empty first item still gets
            // EmptyItemTemplate.
            if (string.IsNullOrWhiteSpace(licenseItem?.LineItem))
                return EmptyItemTemplate;

            // If both flags are set, IsFirst wins.
            if(licenseItem.IsFirst)
                return FirstItemTemplate;
            if (licenseItem.IsSecond)
                return SecondItemTemplate;

            return RegularItemTemplate;
		}
    }
}
