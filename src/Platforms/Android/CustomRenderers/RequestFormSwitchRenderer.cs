/*
 * Switch renderer that flips the switch on a touch press itself, then tells the RequestFormSwitch
 * that the user is interacting.
 */
using ZalreTia.Forms.Controls;
using System;
using Android.Content;
using Microsoft.Maui.Controls.Compatibility.Platform.Android.AppCompat;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Controls;

namespace ZalreTia.Platforms.Android.CustomRenderers
{
    internal class RequestFormSwitchRenderer : SwitchRenderer
    {
        public RequestFormSwitchRenderer(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// The Touch handler is attached on each element change, replacing any earlier attachment.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Microsoft.Maui.Controls.Switch> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                return;
            }

            // Unsubscribing first keeps exactly one subscription when the same native control is
            // reused across element changes.
            Control.Touch -= Control_Touch;
            Control.Touch += Control_Touch;
        }

        private void Control_Touch(object sender, global::Android.Views.View.TouchEventArgs e)
        {
            // Only the press (Down) acts; move and release events fall through untouched.
            if (e.Event.Action == global::Android.Views.MotionEventActions.Down)
            {
                // Control and element are each inverted from their own current value, not copied
                // from one another, so if they differ before a touch they still differ after it.
                bool isToggled = !Control.Checked;
                bool isElementToggled = !Element.IsToggled;

                Control.Checked = isToggled;
                Element.IsToggled = isElementToggled;

                ((RequestFormSwitch)Element).RaiseOnUserInteracting();
            }
        }
    }
}
