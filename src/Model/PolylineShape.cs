/*
 * An open point list, written relative to Location; its type name keeps its hash apart from a
 * polygon that has the same points.
 */
namespace App.Symbols.Model
{
    internal class PolylineShape : Shape
    {
        internal Point[] Points;

        internal PolylineShape() : base(ShapeType.Polyline)
        {
        }

        public override string ToString()
        {
            return SvgWriter.BuildPointList(Points, Location);
        }
    }
}
