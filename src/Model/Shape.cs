using System.Text;

namespace App.Symbols.Model
{
    internal abstract class Shape
    {
        internal string ID;
        internal Point Location;
        internal Shape Next;
        internal readonly ShapeType Type;

        protected Shape(ShapeType type)
        {
            Type = type;
        }

        /// <summary>
        /// Hashes the type and the geometry that ToString writes relative to Location, so two
        /// shapes with the same geometry at other locations share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return SvgWriter.ComputeHash(Encoding.UTF8.GetBytes(Type.ToString() + ToString()));
        }
    }
}
