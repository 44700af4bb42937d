// Stands in for Java.Util.Regex.Pattern (Mono.Android): a compiled pattern; the matching is done by .NET's Regex.
using NetRegex = System.Text.RegularExpressions.Regex;
using NetRegexOptions = System.Text.RegularExpressions.RegexOptions;

namespace Java.Util.Regex
{
    public sealed class Pattern : Java.Lang.Object
    {
        private readonly NetRegex _regex;

        private Pattern(NetRegex regex)
        {
            _regex = regex;
        }

        public static Pattern Compile(string regex, RegexOptions flags)
        {
            // LITERAL: metacharacters in the pattern stand for themselves.
            var pattern = (flags & RegexOptions.Literal) != 0 ? NetRegex.Escape(regex) : regex;
            var options = (flags & RegexOptions.CaseInsensitive) != 0 ? NetRegexOptions.IgnoreCase : NetRegexOptions.None;

            return new Pattern(new NetRegex(pattern, options));
        }

        public Matcher Matcher(string input)
        {
            return new Matcher(_regex, input);
        }
    }
}
