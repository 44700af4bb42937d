// Stands in for Android.Views.ViewGroup (Mono.Android): a view that holds child views.
using Android.Content;

namespace Android.Views
{
    public abstract class ViewGroup : View, IViewParent
    {
        protected ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child)
        {
            child.Parent = this;
        }

        public void RemoveView(View view)
        {
            if (view.Parent == this)
            {
                view.Parent = null;
            }
        }
    }
}
