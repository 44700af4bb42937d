/*
 * Registers a renderer for the chat editor control that adds nothing to Xamarin.Forms' base view
 * renderer, leaving all drawing to that base.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(brataVik.Controls.ChatEditorView), typeof(brataVik.Droid.Renderers.ChatEditorViewRenderer))]

namespace brataVik.Droid.Renderers
{
    public class ChatEditorViewRenderer : ViewRenderer
    {
        public ChatEditorViewRenderer(Context context) : base(context)
        {
        }
    }
}
