namespace App.Symbols.Model
{
    internal struct Point
    {
        internal int x;
        internal int y;

        internal Point Truncate(Point origin)
        {
            return Truncate(origin.x, origin.y);
        }

        internal Point Truncate(int x, int y)
        {
            return new Point() { x = this.x - x, y = this.y - y };
        }

        internal bool IsEmpty()
        {
            return x == 0 && y == 0;
        }

        /// <summary>
        /// A negative y already begins with "-", so no comma is written before it.
        /// </summary>
        public override string ToString()
        {
            return string.Format(y < 0 ? SvgWriter.PairConcatFormat : SvgWriter.PointPairFormat, x, y);
        }
    }
}
