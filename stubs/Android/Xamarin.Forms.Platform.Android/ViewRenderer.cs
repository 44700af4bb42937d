// Stands in for Xamarin.Forms.Platform.Android.ViewRenderer (Xamarin.Forms.Platform.Android): the renderer for a plain
// Forms View.
using Android.Content;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class ViewRenderer : ViewRenderer<View, AView>
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }
    }
}
