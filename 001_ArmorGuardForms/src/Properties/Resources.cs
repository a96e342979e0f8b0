using System.Drawing;

namespace ArmorGuard.Properties
{
    /// <summary>The buttons' images: blank placeholders.</summary>
    internal static class Resources
    {
        internal static Bitmap list => new Bitmap(24, 24);
        internal static Bitmap grid => new Bitmap(24, 24);
        internal static Bitmap refresh_cw => new Bitmap(24, 24);
    }
}
