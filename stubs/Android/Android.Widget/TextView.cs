// Stands in for Android.Widget.TextView (Mono.Android): text with its link spans, link colour and movement method.
using System.Collections.Generic;
using Android.Content;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        private readonly List<URLSpan> _urls = new List<URLSpan>();
        private string _text;

        public TextView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Setting plain text drops the link spans of the old text.
        /// </summary>
        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                _urls.Clear();
            }
        }

        public IMovementMethod MovementMethod { get; set; }

        /// <summary>
        /// Stand-in for the colour list set by SetLinkTextColor.
        /// </summary>
        public Android.Graphics.Color LinkTextColor { get; private set; }

        public void SetLinkTextColor(Android.Graphics.Color color)
        {
            LinkTextColor = color;
        }

        public URLSpan[] GetUrls()
        {
            return _urls.ToArray();
        }

        internal void AddUrl(URLSpan span)
        {
            _urls.Add(span);
        }
    }
}
