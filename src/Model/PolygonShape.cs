/*
 * A closed point list, written relative to Location so that equal polygons at other positions
 * share a hash.
 */
namespace App.Symbols.Model
{
    internal class PolygonShape : Shape
    {
        internal Point[] Points;

        internal PolygonShape() : base(ShapeType.Polygon)
        {
        }

        public override string ToString()
        {
            return SvgWriter.BuildPointList(Points, Location);
        }
    }
}
