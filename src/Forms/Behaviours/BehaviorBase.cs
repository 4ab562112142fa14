/*
 * Gives a MAUI behavior a typed reference to the element it is attached to and keeps the
 * behavior's BindingContext equal to that element's, so bindings on the behavior resolve against
 * the same source. The reference and the change subscription are set on attach and undone on
 * detach.
 */
using System;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Behaviours
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;

            if (bindable.BindingContext != null)
                BindingContext = bindable.BindingContext;

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            // Unhooked before the reference is cleared, so a later context change cannot reach the
            // override with a null AssociatedObject.
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        private void OnBindingContextChanged(object sender, EventArgs e) =>
            OnBindingContextChanged();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
