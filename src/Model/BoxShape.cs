/*
 * A box shape between Bounds, given in absolute coordinates, with CornerWidth and CornerHeight
 * sizing the corners and Sides flagging which corners are rounded.
 */
using System;

namespace App.Symbols.Model
{
    internal class BoxShape : Shape
    {
        [Flags]
        internal enum BoxSides
        {
            None = 0,
            TopLeft = 1,
            TopRight = 2,
            BottomRight = 4,
            BottomLeft = 8,
            All = TopLeft | TopRight | BottomRight | BottomLeft
        }

        internal Rectangle Bounds;
        internal int CornerWidth;
        internal int CornerHeight;
        internal BoxSides Sides;

        internal BoxShape() : base(ShapeType.Box)
        {
        }

        /// <summary>
        /// The plain box, inset by offset on every side and relative to Location.
        /// </summary>
        internal string ToViewBoxString(int offset)
        {
            // With Bounds 10,10 to 110,50, Location 10,10 and offset 2, start is 12,12, which is
            // truncated to 2,2, and the size is 96 by 36.
            Point start = new Point() { x = Bounds.x + offset, y = Bounds.y + offset };

            return string.Format(SvgWriter.RectanglePathFormat, start.Truncate(Location),
                Bounds.xmax - Bounds.x - offset * 2, Bounds.ymax - Bounds.y - offset * 2);
        }

        public override string ToString()
        {
            // This string also feeds Shape.GetHashCode, so boxes that differ only in their sides
            // or corner size hash differently.
            return ToViewBoxString(0) + " " + Sides.ToString() + " " + CornerWidth + " " + CornerHeight;
        }
    }
}
