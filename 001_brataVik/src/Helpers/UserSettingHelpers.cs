using System.Globalization;

namespace brataVik.Helpers
{
    /// <summary>
    /// User Setting Helpers.
    /// </summary>
    public static class UserSettingHelpers
    {
        /// <summary>
        /// Gets the default country.
        /// </summary>
        /// <returns>The index of the current region's country (0 for US, 1 for Canada).</returns>
        public static int GetDefaultCountry()
        {
            // Any region other than US or CA falls back to index 0, the US.
            return RegionInfo.CurrentRegion.Name switch
            {
                "US" => 0,
                "CA" => 1,
                _ => 0,
            };
        }
    }
}
