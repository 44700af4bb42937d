using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using brataVik.DTO;
using brataVik.Enum;
using Xamarin.Forms;

namespace brataVik.Controls
{
    /// <summary>
    /// Label for message text: RawText is shown as the text, and GetText lists the web addresses
    /// and phone numbers in it, which the platform renderer turns into links.
    /// </summary>
    public class LinkableLabel : Label
    {
        // A web address starts with a scheme or "www." and runs to the next white space.
        private static readonly Regex UrlRegex = new Regex(@"\b(?:https?://|www\.)[^\s<>""]+", RegexOptions.IgnoreCase);

        // A phone number is a run of digits with optional "+", brackets, dots, dashes or single
        // spaces between them; runs with fewer than 7 or more than 15 digits are not numbers.
        private static readonly Regex PhoneRegex = new Regex(@"(?<![\w/.-])\+?\(?\d(?:[\d().-]| (?=[\d(]))*\d(?![\w-])");

        private static readonly char[] TrailingPunctuation = { '.', ',', ';', ':', '!', '?', ')', '\'', '"' };

        public static readonly BindableProperty RawTextProperty =
            BindableProperty.Create(nameof(RawText), typeof(string), typeof(LinkableLabel), null, propertyChanged: OnRawTextChanged);

        public static readonly BindableProperty LinkableTextColorProperty =
            BindableProperty.Create(nameof(LinkableTextColor), typeof(Color), typeof(LinkableLabel), Color.Blue);

        public string RawText
        {
            get => (string)GetValue(RawTextProperty);
            set => SetValue(RawTextProperty, value);
        }

        public Color LinkableTextColor
        {
            get => (Color)GetValue(LinkableTextColorProperty);
            set => SetValue(LinkableTextColorProperty, value);
        }

        /// <summary>
        /// Returns the text to show and, in linksData, one entry per web address or phone number
        /// found in it, in order of position; a null RawText gives null and no links.
        /// </summary>
        public string GetText(out List<LinkableLabelData> linksData)
        {
            linksData = new List<LinkableLabelData>();
            string text = RawText;

            if (text == null)
            {
                return null;
            }

            foreach (Match match in UrlRegex.Matches(text))
            {
                string url = match.Value.TrimEnd(TrailingPunctuation);
                // An address written without a scheme is opened over http.
                string link = url.StartsWith("www.", System.StringComparison.OrdinalIgnoreCase) ? "http://" + url : url;
                linksData.Add(new LinkableLabelData(url, link, match.Index, LinkType.Url));
            }

            foreach (Match match in PhoneRegex.Matches(text))
            {
                string number = match.Value.TrimEnd(TrailingPunctuation);
                int digitCount = number.Count(char.IsDigit);
                bool insideUrl = linksData.Any(l => match.Index < l.Start + l.Text.Length && l.Start < match.Index + number.Length);

                if (digitCount >= 7 && digitCount <= 15 && !insideUrl)
                {
                    linksData.Add(new LinkableLabelData(number, number, match.Index, LinkType.Phone));
                }
            }

            linksData = linksData.OrderBy(l => l.Start).ToList();
            return text;
        }

        private static void OnRawTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var label = (LinkableLabel)bindable;
            label.Text = label.GetText(out _);
        }
    }
}
