using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Controls
{
    /// <summary>
    /// A StackLayout that animates away when IsCollapsed becomes true and back when it becomes
    /// false, using AnimationEffect to pick scale or fade.
    /// </summary>
    public class AnimatedStackLayout : StackLayout
    {
        /// <summary>
        /// TwoWay lets the collapsed state be written back to the bound view model.
        /// </summary>
        public static new readonly BindableProperty IsCollapsedProperty =
            BindableProperty.Create("IsCollapsed", typeof(bool), typeof(AnimatedStackLayout), false, BindingMode.TwoWay, propertyChanged: OnCollapsedChanged);

        public bool IsCollapsed
        {
            get => (bool)GetValue(IsCollapsedProperty);
            set => SetValue(IsCollapsedProperty, value);
        }

        public static new readonly BindableProperty AnimationEffectProperty =
            BindableProperty.Create("AnimationEffect", typeof(AnimationEffects), typeof(AnimatedStackLayout), AnimationEffects.Scale, BindingMode.TwoWay);

        public AnimationEffects AnimationEffect
        {
            get => (AnimationEffects)GetValue(AnimationEffectProperty);
            set => SetValue(AnimationEffectProperty, value);
        }

        private static  void OnCollapsedChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is AnimatedStackLayout animatedLayout)) {
                return;
            }

            // The animation is started but not awaited, and IsVisible changes at once. On collapse
            // the layout therefore hides before the shrink or fade is seen.
            if ((bool)newvalue)
            {
                // Any AnimationEffects value other than Scale or Fade only toggles visibility.
                switch (animatedLayout.AnimationEffect)
                {
                    case AnimationEffects.Scale:
                        _ = animatedLayout.ScaleTo(0);
                        break;
                    case AnimationEffects.Fade:
                        _ = animatedLayout.FadeTo(0);
                        break;
                }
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
