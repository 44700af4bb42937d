// Stands in for Xamarin.Forms.Platform.Android.LabelRenderer (Xamarin.Forms.Platform.Android): shows a Label in a
// TextView.
using Android.Content;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Creates the TextView on the first element and shows the element's text in it.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new TextView(Context));
                }

                Control.Text = e.NewElement.Text;
            }
        }
    }
}
