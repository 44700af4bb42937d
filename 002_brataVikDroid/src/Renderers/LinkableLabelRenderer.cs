/*
 * Renders LinkableLabel on Android by placing its text in the native text view and turning each
 * link span into a clickable Linkify link. The label's GetText supplies the text and the span
 * list. SetText runs again on every element change and whenever RawText changes, through a handler
 * moved from the old element to the new one. Each link is found by its literal text. A match
 * filter keeps only the occurrence at the span's start offset, and a transform filter swaps in the
 * span's stored target.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.Text.Method;
using Android.Text.Util;
using Java.Lang;
using Java.Util.Regex;
using brataVik.Controls;
using brataVik.DTO;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Pattern = Java.Util.Regex.Pattern;

[assembly: ExportRenderer(typeof(LinkableLabel), typeof(brataVik.Droid.Renderers.LinkableLabelRenderer))]

namespace brataVik.Droid.Renderers
{
    public class LinkableLabelRenderer : LabelRenderer
    {
        public LinkableLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Detaching from the old element keeps a recycled renderer from reacting to a label it
            // no longer shows.
            if (e.NewElement != e.OldElement)
            {
                if (e.OldElement != null)
                {
                    e.OldElement.PropertyChanged -= Element_PropertyChanged;
                }

                if (e.NewElement != null)
                {
                    e.NewElement.PropertyChanged += Element_PropertyChanged;
                }
            }

            SetText();
            SetNativeControl(Control);
        }

        private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == LinkableLabel.RawTextProperty.PropertyName)
            {
                SetText();
            }
        }

        private void SetText()
        {
            if (Element is LinkableLabel label)
            {
                var text = label.GetText(out List<LinkableLabelData> linksData);

                Control.Text = text;

                if (text != null)
                {
                    foreach (LinkableLabelData link in linksData)
                    {
                        // Literal matching lets characters such as "." or "+" in the link text
                        // match themselves.
                        Pattern pattern = Pattern.Compile(link.Text, RegexOptions.Literal);
                        // Linkify puts the "tel:" scheme in front of the target for phone spans;
                        // URL spans get no scheme, so their Link is used as given.
                        string protocol = link.Type == Enum.LinkType.Url ? string.Empty : "tel:";
                        Linkify.AddLinks(
                            Control,
                            pattern,
                            protocol,
                            new CustomMatchFilter(link.Start),
                            new CustomTransformFilter(link.Link));
                        Control.MovementMethod = LinkMovementMethod.Instance;
                    }

                    Control.SetLinkTextColor(label.LinkableTextColor.ToAndroid());
                }
            }
        }
    }

    public class CustomTransformFilter : Object, Linkify.ITransformFilter
    {
        private readonly string _url;

        public CustomTransformFilter(string url)
        {
            _url = url;
        }

        public string TransformUrl(Matcher match, string url)
        {
            return _url;
        }
    }
    public class CustomMatchFilter : Object, Linkify.IMatchFilter
    {
        private readonly int _start;

        public CustomMatchFilter(int start)
        {
            _start = start;
        }

        public bool AcceptMatch(ICharSequence s, int start, int end)
        {
            // If the same text occurs twice, e.g. a number at offsets 5 and 40, only the one
            // starting at the span's offset becomes a link.
            return start == _start;
        }
    }
}
