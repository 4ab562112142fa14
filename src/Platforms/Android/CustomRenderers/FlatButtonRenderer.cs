/*
 * Button renderer that adds no behavior to the compatibility fast button renderer and only passes
 * the context on to it.
 */
using Android.Content;

namespace ZalreTia.Platforms.Android.CustomRenderers
{
    public class FlatButtonRenderer : Microsoft.Maui.Controls.Compatibility.Platform.Android.FastRenderers.ButtonRenderer
    {
        public FlatButtonRenderer(Context context) : base(context)
        {
        }
    }
}
