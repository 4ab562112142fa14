namespace ZalreTia.Forms.Controls
{
    /// <summary>
    /// Button whose visibility is driven through IsCollapsed so it can be faded in or out.
    /// </summary>
    public class CustomRadButton : RadButton
    {
        public CustomRadButton()
        {
        }

        //Layout upadting is suspended in the time of animation.
        //but if you start from invisible property, your animation will not lets change the visible property, untill it finished complete.
        //That's the reason we have this wrapped property,so that we can turn the animation on and then change the visible property simultaneously.
        public bool IsCollapsed
        {
            get { return (bool)this.GetValue(IsCollapsedProperty); }
            set { SetValue(IsCollapsedProperty, value); }
        }

        public static readonly BindableProperty IsCollapsedProperty =
                              BindableProperty.Create("IsCollapsed",
                              typeof(bool),
                              typeof(CustomRadButton),
                              false,
                              BindingMode.OneWay,
                              null,
                              new BindableProperty.BindingPropertyChangedDelegate(OnCollapsedChanged),
                              null,
                              null,
                              null);

        /// <summary>
        /// Collapsing hides at once with a zero-length fade; expanding starts a 400 ms fade-in and
        /// sets IsVisible right away without awaiting the animation.
        /// </summary>
        private static void OnCollapsedChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is CustomRadButton component && (bool)newvalue)
            {
                // Integration test was failing in iOS devices because control with assigned value FadeTo stays visible like before
                // The issue is fixed with IsCollapsedProperty and the visibility changes at the end of animation
                component.FadeTo(0, 0);
                component.IsVisible = false;
            }
            else if (bindable is CustomRadButton component1)
            {
                component1.FadeTo(1, 400);
                component1.IsVisible = true;
            }
        }
    }
}
