/*
 * Extends ActivityIndicator with two bindable properties that forward into its own members. IsBusy
 * drives IsRunning and AnimationContentColor drives Color, each through its change callback.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ZalreTia.Forms.Controls
{
    public class BusyIndicator : ActivityIndicator
    {
        public BusyIndicator()
        {
        }

        /// <summary>
        /// Defaults to false. The callback fires only when the value changes, so an initial false
        /// never writes IsRunning and the indicator keeps its own default.
        /// </summary>
        public static new readonly BindableProperty IsBusyProperty =
            BindableProperty.Create("IsBusy", typeof(bool), typeof(BusyIndicator), false, BindingMode.TwoWay, propertyChanged: IsBusyChanged);

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        /// <summary>
        /// Defaults to null, so Color keeps its own default until a color is assigned. Setting the
        /// property back to null passes null on to Color.
        /// </summary>
        public static new readonly BindableProperty AnimationContentColorProperty =
            BindableProperty.Create("AnimationContentColor", typeof(Microsoft.Maui.Graphics.Color), typeof(BusyIndicator), null, BindingMode.TwoWay, propertyChanged: AnimationContentColorChanged);

        public Microsoft.Maui.Graphics.Color AnimationContentColor
        {
            get => (Microsoft.Maui.Graphics.Color)GetValue(AnimationContentColorProperty);
            set => SetValue(AnimationContentColorProperty, value);
        }

        private static void IsBusyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (BusyIndicator)bindable;
            view.IsRunning = (bool)newValue;
        }

        private static void AnimationContentColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (BusyIndicator)bindable;
            view.Color = (Microsoft.Maui.Graphics.Color)newValue;
        }
    }
}
