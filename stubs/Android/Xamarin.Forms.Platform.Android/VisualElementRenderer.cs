// Stands in for Xamarin.Forms.Platform.Android.VisualElementRenderer<TElement> (Xamarin.Forms.Platform.Android): the
// native view group that renders a Forms element.
using Android.Content;
using Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class VisualElementRenderer<TElement> : ViewGroup where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        /// <summary>
        /// Attaches the renderer to an element and reports the change to OnElementChanged.
        /// </summary>
        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TElement)element;

            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }
    }
}
