/*
 * A behavior that keeps its own BindingContext equal to that of the object it is attached to, so
 * bindings on the behavior resolve against the same view model. It stores the attached object and
 * follows its BindingContextChanged event until it is detached.
 */
using System;
using Xamarin.Forms;

namespace RackLog.Utility.Behaviours
{
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            this.AssociatedObject = bindable;

            // Copies a context that already exists when attaching; later changes arrive through
            // the event.
            if (bindable.BindingContext != null)
            {
                this.BindingContext = bindable.BindingContext;
            }

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnDetachingFrom(T bindable)
        {
            bindable.BindingContextChanged -= OnBindingContextChanged;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Also runs when the behavior's own context changes, and each time it copies the
            // attached object's context again.
            this.BindingContext = AssociatedObject.BindingContext;
        }
    }
}
