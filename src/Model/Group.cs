using System.Text;

namespace App.Symbols.Model
{
    internal class Group
    {
        internal Tile FirstTile;
        internal Page ClipPath;

        /// <summary>
        /// The group's defs: its clip path and one filter a tile, so that the url(#…) references
        /// written around the content resolve. Empty when there is neither.
        /// </summary>
        internal string GetSVGString()
        {
            StringBuilder defs = new StringBuilder();

            if (ClipPath != null)
                defs.Append(SvgWriter.BuildClipPath(ClipPath));

            for (Tile tile = FirstTile; tile != null; tile = tile.Next)
                defs.Append(SvgWriter.BuildFilterElement(tile));

            return defs.Length == 0 ? string.Empty : SvgWriter.WrapDefs(defs.ToString());
        }
    }
}
