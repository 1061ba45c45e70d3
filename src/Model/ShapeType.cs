/*
 * Shape kinds, whose names enter each shape's hash along with its geometry.
 */
namespace App.Symbols.Model
{
    internal enum ShapeType
    {
        Line,
        Clip,
        Polygon,
        Polyline,
        Box
    }
}
