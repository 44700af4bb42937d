/*
 * A composite format string whose {0} slot takes a function name.
 */
namespace brataVik.Constants
{
    public static class LoggingConstants
    {
        public const string FunctionEntry = "Entered into function '{0}'";
    }
}
