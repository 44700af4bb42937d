/*
 * One .NET date format: full weekday, full month name, two-digit day.
 */
namespace brataVik.Constants
{
    public static class ChatConstants
    {
        public const string GroupDateFormat = "dddd, MMMM dd";
    }
}
