// Stands in for Android.Views.View (Mono.Android): a native view with its parent and position; never drawn here.
using Android.Content;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public IViewParent Parent { get; internal set; }

        // Position relative to the parent and size; nothing lays views out here, so they stay 0.
        public int Left { get; }
        public int Top { get; }
        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// Adds up the positions of this view and its ancestors.
        /// </summary>
        public void GetLocationOnScreen(int[] location)
        {
            int x = 0, y = 0;

            for (var view = this; view != null; view = view.Parent as View)
            {
                x += view.Left;
                y += view.Top;
            }

            location[0] = x;
            location[1] = y;
        }
    }
}
