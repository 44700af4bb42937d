namespace brataVik.DTO
{
    /// <summary>
    /// License Item.
    /// </summary>
    public class LicenseItem
    {
        /// <summary>
        /// Gets or sets the Plugin or library Name.
        /// </summary>
        public string LineItem { get; set; }

        /// <summary>
        /// Gets or sets the a flag based on if selected item is fisrt or not.
        /// </summary>
        public bool IsFirst { get; set; }

        /// <summary>
        /// Gets or sets the a flag based on if selected item is second or not.
        /// </summary>
        public bool IsSecond { get; set; }
    }
}
