/*
 * Each image property calls Blank on every read, so each access returns a new 24 by 24 bitmap that
 * the caller owns.
 */
using System.Drawing;

namespace ArmorGuard.Properties
{
    /// <summary>The buttons' images: blank placeholders, a plain square each.</summary>
    internal static class Resources
    {
        internal static Bitmap list => Blank();
        internal static Bitmap grid => Blank();
        internal static Bitmap refresh_cw => Blank();

        private static Bitmap Blank()
        {
            var bitmap = new Bitmap(24, 24);
            // Only the Graphics is disposed here; the bitmap outlives it.
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.FromArgb(199, 152, 54));
            }
            return bitmap;
        }
    }
}
