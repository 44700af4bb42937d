/*
 * Keeps a Xamarin.Forms behavior's BindingContext equal to that of the element it is attached to.
 * Attaching records the element and copies any non-null context, and each later
 * BindingContextChanged event on the element copies it again.
 */
using System;
using Xamarin.Forms;

namespace brataVik.Behaviors
{
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedBindable { get; private set; }

        protected override void OnAttachedTo(T element)
        {
            base.OnAttachedTo(element);
            // Assigned before BindingContext is set below, since that assignment can trigger the
            // OnBindingContextChanged override, which reads AssociatedBindable.
            AssociatedBindable = element;

            if (element.BindingContext !=null)
            {
                BindingContext = element.BindingContext;
            }

            element.BindingContextChanged += OnBindingContextChanged;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnDetachingFrom(T view)
        {
            view.BindingContextChanged -= OnBindingContextChanged;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedBindable.BindingContext;
        }
    }
}
