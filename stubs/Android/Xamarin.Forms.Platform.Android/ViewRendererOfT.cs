// Stands in for Xamarin.Forms.Platform.Android.ViewRenderer<TView, TNativeView> (Xamarin.Forms.Platform.Android): a
// renderer that shows its element through one native control.
using Android.Content;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View
        where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        /// <summary>
        /// Makes the control this renderer's only child, in place of the previous one.
        /// </summary>
        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
            {
                RemoveView(Control);
            }

            Control = control;
            AddView(control);
        }
    }
}
