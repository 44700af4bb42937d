namespace brataVik.DTO
{
    /// <summary>
    /// A name and integer value pair for listing enum members for display.
    /// </summary>
    public class EnumItem
    {
        /// <summary>
        /// The name to display.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The enum value.
        /// </summary>
        public int Value { get; set; }
    }
}
