using Xamarin.Forms;

namespace brataVik.Controls
{
    /// <summary>
    /// Search bar used on the search pages; it adds nothing to SearchBar, so the pages style and
    /// extend it in one place.
    /// </summary>
    public class CustomSearchBar : SearchBar
    {
    }
}
