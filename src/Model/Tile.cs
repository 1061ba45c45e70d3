/*
 * A region whose bounds size a filter, under which the group's content is drawn a second time.
 */
namespace App.Symbols.Model
{
    internal class Tile
    {
        internal string ID;
        internal Rectangle Bounds;
        internal Tile Next;

        internal string ToSVG()
        {
            return SvgWriter.BuildFilterGroup(this);
        }
    }
}
