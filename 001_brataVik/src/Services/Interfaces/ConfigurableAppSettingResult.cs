namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Outcome of setting a delay: on failure Value is the stored value, to show again.
    /// </summary>
    public class ConfigurableAppSettingResult
    {
        public bool Success { get; set; }

        public int Value { get; set; }
    }
}
