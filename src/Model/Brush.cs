/*
 * An RGB colour written as an SVG colour string; a fill with zero alpha is written as no fill
 * instead.
 */
namespace App.Symbols.Model
{
    internal class Brush
    {
        internal int Red;
        internal int Green;
        internal int Blue;

        internal string GetFillColor(float alpha)
        {
            if (alpha == 0f)
                return SvgWriter.NoneFillFormat;

            return GetStrokeColor();
        }

        internal string GetStrokeColor()
        {
            return string.Format(SvgWriter.RgbColorFormat, Red, Green, Blue);
        }
    }
}
