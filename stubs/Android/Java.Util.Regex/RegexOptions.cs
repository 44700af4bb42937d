// Stands in for Java.Util.Regex.RegexOptions (Mono.Android): the java.util.regex.Pattern flags.
using System;

namespace Java.Util.Regex
{
    [Flags]
    public enum RegexOptions
    {
        CaseInsensitive = 2,
        Literal = 16
    }
}
