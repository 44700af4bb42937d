/*
 * Builds a FormattedString for a search result and highlights the parts of the text that match the
 * current query. The query is read from the Searchable binding context of the element passed as
 * the converter parameter. StringHelpers.SplitSearchText cuts the text into (text, isMatch)
 * sections, and each non-empty section becomes one Span, which is bold and green when it matched.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using brataVik.Helpers;
using brataVik.Models;

namespace brataVik.Converters
{
    public class SearchTextResultConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = new FormattedString();

            // Null gives an empty FormattedString rather than null, so the bound label still gets
            // a valid value.
            if (value == null)
            {
                return result;
            }

            string searchQuery = null;
            // If the parameter is missing or its context is not Searchable, searchQuery stays null
            // when it is passed to the split.
            if (parameter is VisualElement visualElement
                && visualElement.BindingContext is Searchable searchable)
            {
                searchQuery = searchable.SearchQuery;
            }

            foreach (var section in StringHelpers.SplitSearchText((string)value, searchQuery))
            {
                if (!string.IsNullOrEmpty(section.Item1))
                {
                    result.Spans.Add(CreateSpan(section));
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) 
            => throw new NotImplementedException();

        /// <summary>
        /// Item1 is the section text and Item2 marks whether it matched the query.
        /// </summary>
        private static Span CreateSpan((string, bool) section)
        {
            var span = new Span
            {
                Text = section.Item1
            };

            if (section.Item2)
            {
                span.TextColor = Color.Green;
                span.FontAttributes = FontAttributes.Bold;
            }

            return span;
        }
    }
}
