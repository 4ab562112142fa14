/*
 * Draws a FontAwesomeLabel as a native label with a solid, rounded-corner background that shows
 * either plain text or an icon tag. Both a new element and a change to any of four watched
 * properties lead to Draw, and each handler runs its whole body, base call included, inside the
 * operation helper taken from the service locator. Draw builds a fresh background drawable on
 * every call and converts the corner radius from dp to device pixels.
 */
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using ZalreTia.Forms.Controls;
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using CommonServiceLocator;
using ZalreTia.Interfaces;

namespace ZalreTia.Platforms.Android.CustomRenderers
{
    internal class FontAwesomeLabelRenderer : LabelRenderer
    {
        private GradientDrawable _gradientBackground;

        public FontAwesomeLabelRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ServiceLocator.Current.GetInstance<IOperationHelper>().Exec(() =>
            {
                base.OnElementPropertyChanged(sender, e);

                if (sender is FontAwesomeLabel fontAwesomeLabel)
                {
                    // Property names are compared as literal strings, so changes to other
                    // properties, such as the icon tag or corner radius, do not redraw.
                    if (e.PropertyName == "CurvedBackgroundColor" || e.PropertyName == "TextColor" || e.PropertyName == "IsEnabled" || e.PropertyName == "DisplayText")
                    {
                        Draw(fontAwesomeLabel);
                    }
                }
            });
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Microsoft.Maui.Controls.Label> e)
        {
            ServiceLocator.Current.GetInstance<IOperationHelper>().Exec(() =>
            {
                base.OnElementChanged(e);

                // A null Element passes the cast and Draw then returns at once; a non-null element
                // of another Label type makes the cast throw.
                Draw((FontAwesomeLabel)Element);
            });
        }

        private void Draw(FontAwesomeLabel label)
        {
            if (label == null)
            {
                return;
            }

            // A new drawable on every redraw replaces the control's earlier background, and the
            // field keeps only the latest one.
            _gradientBackground = new GradientDrawable();
            _gradientBackground.SetShape(ShapeType.Rectangle);
            _gradientBackground.SetColor(label.CurvedBackgroundColor.ToAndroid());

            _gradientBackground.SetCornerRadius(DpToPixels(Context, Convert.ToSingle(label.CurvedCornerRadius)));
            Control.SetBackground(_gradientBackground);

            // Non-empty DisplayText takes priority and is shown in the default typeface; otherwise
            // the icon tag is shown in whatever typeface the control already has.
            if (!string.IsNullOrEmpty(label.DisplayText))
            {
                Control.Typeface = Typeface.Default;
                Control.Text = label.DisplayText;
                Control.Enabled = label.IsEnabled;
            }
            else
            {
                Control.Text = label.IconAwesomeTag;
                Control.Enabled = label.IsEnabled;
            }
        }

        private static float DpToPixels(Context context, float valueInDp)
        {
            var metrics = context.Resources.DisplayMetrics;
            // Scales by screen density, e.g. 8 dp at density 2.0 gives 16 px.
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
