/*
 * A straight line whose Start and End are written relative to Location, so equal lines at other
 * positions share a hash.
 */
namespace App.Symbols.Model
{
    internal class LineShape : Shape
    {
        internal Point Start;
        internal Point End;

        internal LineShape() : base(ShapeType.Line)
        {
        }

        public override string ToString()
        {
            return SvgWriter.BuildLineCoordinates(Start, End, Location);
        }
    }
}
