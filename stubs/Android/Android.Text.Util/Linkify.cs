// Stands in for Android.Text.Util.Linkify (Mono.Android): turns the pattern's matches in a TextView into links.
using System;
using Android.Text.Style;
using Android.Widget;
using Java.Lang;
using Java.Util.Regex;

namespace Android.Text.Util
{
    public class Linkify : Java.Lang.Object
    {
        public interface IMatchFilter
        {
            bool AcceptMatch(ICharSequence s, int start, int end);
        }

        public interface ITransformFilter
        {
            string TransformUrl(Matcher match, string url);
        }

        /// <summary>
        /// Links each accepted match of the pattern: the transform filter gives the URL, which gets the scheme in
        /// front unless it already starts with it. Returns true when at least one link was added.
        /// </summary>
        public static bool AddLinks(TextView text, Pattern pattern, string scheme, IMatchFilter matchFilter, ITransformFilter transformFilter)
        {
            var value = text.Text ?? string.Empty;
            var sequence = new JavaString(value);
            var matcher = pattern.Matcher(value);
            var added = false;

            while (matcher.Find())
            {
                int start = matcher.Start();
                int end = matcher.End();

                if (matchFilter == null || matchFilter.AcceptMatch(sequence, start, end))
                {
                    var url = matcher.Group();

                    if (transformFilter != null)
                    {
                        url = transformFilter.TransformUrl(matcher, url);
                    }

                    if (scheme != null && !url.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
                    {
                        url = scheme + url;
                    }

                    text.AddUrl(new URLSpan(url));
                    added = true;
                }
            }

            return added;
        }
    }
}
