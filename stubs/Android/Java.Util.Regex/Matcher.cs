// Stands in for Java.Util.Regex.Matcher (Mono.Android): walks the matches of a Pattern in one input.
using NetMatch = System.Text.RegularExpressions.Match;
using NetRegex = System.Text.RegularExpressions.Regex;

namespace Java.Util.Regex
{
    public sealed class Matcher : Java.Lang.Object
    {
        private readonly NetRegex _regex;
        private readonly string _input;
        private NetMatch _match;

        internal Matcher(NetRegex regex, string input)
        {
            _regex = regex;
            _input = input;
        }

        /// <summary>
        /// Moves to the next match; false when there is none left.
        /// </summary>
        public bool Find()
        {
            _match = _match == null ? _regex.Match(_input) : _match.NextMatch();
            return _match.Success;
        }

        public int Start()
        {
            return _match.Index;
        }

        public int End()
        {
            return _match.Index + _match.Length;
        }

        public string Group()
        {
            return _match.Value;
        }
    }
}
