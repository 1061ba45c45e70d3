/*
 * A raster image of Width by Height, stored as bytes of the given type and written as a base64
 * data URI.
 */
namespace App.Symbols.Model
{
    internal class Picture
    {
        internal string ID;
        internal int Width;
        internal int Height;
        internal ImageType Type;
        internal byte[] Data;

        public override string ToString()
        {
            return SvgWriter.BuildImageDataUri(Type, Data);
        }
    }
}
