/*
 * An axis-aligned box from x,y to xmax,ymax; width and height are the differences of the two
 * pairs.
 */
namespace App.Symbols.Model
{
    internal struct Rectangle
    {
        internal int x;
        internal int y;
        internal int xmax;
        internal int ymax;

        internal Point[] CreatePath()
        {
            // The corners run x,y then xmax,y then xmax,ymax then x,ymax.
            return new Point[]
            {
                new Point() { x = x, y = y },
                new Point() { x = xmax, y = y },
                new Point() { x = xmax, y = ymax },
                new Point() { x = x, y = ymax }
            };
        }
    }
}
