namespace brataVik.Models
{
    /// <summary>
    /// Searchable
    /// </summary>
    public class Searchable
    {
        /// <summary>
        /// Gets or sets the search query.
        /// </summary>
        public string SearchQuery { get; set; }

        /// <summary>
        /// Gets or sets the search result display.
        /// </summary>
        public string SearchResultDisplay { get; set; }
    }
}
