/*
 * A reference to reused content, placed at Location and clipped by the page's clip path.
 */
namespace App.Symbols.Model
{
    internal class Mask
    {
        internal string ID;
        internal Point Location;
        internal Page ClipPath;
    }
}
