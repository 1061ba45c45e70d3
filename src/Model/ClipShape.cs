/*
 * A clip outline given as points with one type byte per point and written as path commands;
 * ClipPath is the page whose ClipType places the clip.
 */
namespace App.Symbols.Model
{
    internal class ClipShape : Shape
    {
        internal Page ClipPath;
        internal Point[] Points;
        internal byte[] Types;

        internal ClipShape() : base(ShapeType.Clip)
        {
        }

        public override string ToString()
        {
            return string.Concat(SvgWriter.BuildPathCommands(Points, Types));
        }
    }
}
