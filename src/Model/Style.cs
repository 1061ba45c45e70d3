/*
 * Fill and stroke settings for an element, written as SVG attributes; an alpha of zero leaves that
 * part out.
 */
namespace App.Symbols.Model
{
    internal class Style
    {
        internal class Painting
        {
            internal Brush FillBrush = new Brush();
            /// <summary>
            /// Ranges over 0 to 255; the tests expect 128 as 0.5019608 and 51 as 0.2, which is the
            /// alpha divided by 255.
            /// </summary>
            internal uint FillAlpha;
            internal Brush StrokeBrush = new Brush();
            internal uint StrokeAlpha;
            internal float StrokeThickness;
            /// <summary>
            /// Empty by default, in which case the tests expect no dash array.
            /// </summary>
            internal int[] Dashes = new int[0];
        }

        internal Painting PaintingInfo = new Painting();

        internal string GetPaintingString()
        {
            return SvgWriter.BuildFillAttributes(PaintingInfo.FillBrush, PaintingInfo.FillAlpha) +
                SvgWriter.BuildStrokeAttributes(PaintingInfo.StrokeBrush, PaintingInfo.StrokeAlpha,
                    PaintingInfo.StrokeThickness, PaintingInfo.Dashes);
        }
    }
}
