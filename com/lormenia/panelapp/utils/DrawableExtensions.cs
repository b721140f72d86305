/*
 * Tints a drawable from a color string; SrcAtop paints the color only over the drawable's opaque
 * pixels.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

namespace com.lormenia.panelapp.utils
{
    public static class DrawableExtensions
    {
        public static void ApplyColorOverlay(this Drawable drawable, string color)
        {
            drawable.SetColorFilter(Color.ParseColor(color), PorterDuff.Mode.SrcAtop);
        }
    }
}
