/*
 * Collapses and expands a stack layout with an animation. Setting IsCollapsed runs
 * OnCollapsedChanged, which reads AnimationEffect to choose a scale or fade animation and then
 * toggles IsVisible. Both properties bind two-way, and they default to expanded and Scale.
 */
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Controls
{
    public class AnimatedStackLayout : StackLayout
    {
        /// <summary>
        /// Defaults to false. Every change, whether it comes from a binding or from the setter,
        /// goes through OnCollapsedChanged.
        /// </summary>
        public static new readonly BindableProperty IsCollapsedProperty =
            BindableProperty.Create("IsCollapsed", typeof(bool), typeof(AnimatedStackLayout), false, BindingMode.TwoWay, propertyChanged: OnCollapsedChanged);

        public bool IsCollapsed
        {
            get => (bool)GetValue(IsCollapsedProperty);
            set => SetValue(IsCollapsedProperty, value);
        }

        /// <summary>
        /// Has no change callback. It is read only when IsCollapsed changes, so a new effect takes
        /// effect at the next collapse or expand.
        /// </summary>
        public static new readonly BindableProperty AnimationEffectProperty =
            BindableProperty.Create("AnimationEffect", typeof(AnimationEffects), typeof(AnimatedStackLayout), AnimationEffects.Scale, BindingMode.TwoWay);

        public AnimationEffects AnimationEffect
        {
            get => (AnimationEffects)GetValue(AnimationEffectProperty);
            set => SetValue(AnimationEffectProperty, value);
        }

        /// <summary>
        /// Async void because a property-changed callback cannot return a task, so the setter
        /// returns before a collapse animation has finished.
        /// </summary>
        private static async void OnCollapsedChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is AnimatedStackLayout animatedLayout)) {
                return;
            }

            // On collapse the animation is awaited before the layout hides, so the shrink or fade
            // is seen; a layout not laid out yet (first binding) hides at once. On expand the
            // layout shows at once while the animation runs.
            if ((bool)newvalue)
            {
                if (animatedLayout.Width > 0)
                {
                    // A value that matches neither case skips the animation, and the layout is
                    // only hidden.
                    switch (animatedLayout.AnimationEffect)
                    {
                        case AnimationEffects.Scale:
                            await animatedLayout.ScaleTo(0);
                            break;
                        case AnimationEffects.Fade:
                            await animatedLayout.FadeTo(0);
                            break;
                    }
                }
                // IsCollapsed is read again after the await because it may have been set back to
                // false while the animation ran. In that case the expand branch has already shown
                // the layout, and hiding it here would leave it hidden.
                if (animatedLayout.IsCollapsed)
                    animatedLayout.IsVisible = false;
            }
            else
            {
                switch (animatedLayout.AnimationEffect)
                {
                    case AnimationEffects.Scale:
                        _ = animatedLayout.ScaleTo(1);
                        break;
                    case AnimationEffects.Fade:
                        _ = animatedLayout.FadeTo(1);
                        break;
                }
                animatedLayout.IsVisible = true;
            }
        }
    }
}
