/*
 * Pins down the exact markup produced by the SvgWriter builders and the model classes, comparing
 * whole strings or their fixed parts. The checks cover shape reuse by hash, box corners and stroke
 * inset, text and font CSS, fill and stroke attributes, page clipping, tile filters and masks, the
 * root element, images, outside SVG turned into symbols, and path data. Each test builds model
 * objects directly and calls one builder or a few. Any change in spacing, attribute order or
 * number format breaks them.
 */
using System.Globalization;
using System.Text;
using App.Symbols;
using App.Symbols.Model;
using NorvoZo.SVGGenerator;
using Xunit;

namespace App.Symbols.Tests
{
    public class SvgWriterTests
    {
        /// <summary>
        /// Point has no constructor, so this keeps the test data short.
        /// </summary>
        static Point P(int x, int y)
        {
            return new Point() { x = x, y = y };
        }

        /// <summary>
        /// One section left in its default Include mode, holding a single rectangle from 0,0 to
        /// 10,10.
        /// </summary>
        static Page ClipPage(int clipType)
        {
            Page page = new Page() { ID = "c", ClipType = clipType };
            page.Sections.Add(new Page.PageSection());
            page.Sections[0].Rectangles.Add(new Rectangle() { xmax = 10, ymax = 10 });
            return page;
        }

        [Fact]
        public void DocumentWritesEachShapeOnceAndRepeatsAsUse()
        {
            Document document = new Document() { ID = "d" };
            document.Painting.PaintingInfo.StrokeAlpha = 255;
            document.Painting.PaintingInfo.StrokeThickness = 1;

            // The polyline has the polygon's relative points, but another type.
            PolygonShape polygon = new PolygonShape() { Location = P(10, 10), Points = new[] { P(10, 10), P(20, 10), P(10, 20) } };
            // With no Location set, this polyline sits at 0,0, so its relative points equal the
            // polygon's.
            polygon.Next = new PolylineShape() { Points = new[] { P(0, 0), P(10, 0), P(0, 10) } };
            document.FirstLine = new TextLine() { Hash = 7, FirstShape = polygon };
            // Its polygon lies 20 to the right of the first, with the same relative points, so it
            // is expected as a use with x 20 and y 0, which is 30 minus 10.
            document.FirstLine.Next = new TextLine()
            {
                Hash = 8,
                Location = P(30, 10),
                FirstShape = new PolygonShape() { Location = P(30, 10), Points = new[] { P(30, 10), P(40, 10), P(30, 20) } }
            };
            // A line alone in its line is expected with the bare line hash as its id, without an
            // index.
            document.FirstLine.Next.Next = new TextLine() { Hash = 9, FirstShape = new LineShape() { End = P(1, 2) } };

            string id = SvgWriter.AddIdPrefix("d_");
            // Fill alpha is zero, so the group gets fill none; ids join the line hash and the
            // shape's index within the line.
            Assert.Equal("<g fill=\"none\" stroke=\"rgb(0,0,0)\" stroke-width=\"1\">" +
                "<polygon id=\"" + id + "7.0\" transform=\"translate(10,10)\" points=\"0,0 10,0 0,10\"/>" +
                "<polyline id=\"" + id + "7.1\" points=\"0,0 10,0 0,10\"/>" +
                "<use xlink:href=\"#" + id + "7.0\" x=\"20\" y=\"0\"/>" +
                "<line id=\"" + id + "9\" x1=\"0\" y1=\"0\" x2=\"1\" y2=\"2\"/></g>",
                SvgWriter.BuildDocument(document, new TXObteZo.SVGGenerator()));
        }

        /// <summary>
        /// Bounds 0,0 to 100,50 with corner height 10. Arc radii are half the corner size, 10 by 5,
        /// so the top edge is 100 minus 2 times 10, which is 80. A corner width of 120, wider than
        /// the box, gives a plain rectangle. A stroke of 4 insets the path by 2, so it starts at
        /// 12,2 with edges of 76 and 36.
        /// </summary>
        [Theory]
        [InlineData((int)BoxShape.BoxSides.All, 20, 0, "M10,0h80a10,5 0 0 1 10,5v40a10,5 0 0 1 -10,5h-80a10,5 0 0 1 -10-5v-40a10,5 0 0 1 10-5z")]
        [InlineData((int)(BoxShape.BoxSides.TopLeft | BoxShape.BoxSides.BottomRight), 20, 0, "M10,0h90v45a10,5 0 0 1 -10,5h-90v-45a10,5 0 0 1 10-5z")]
        [InlineData((int)BoxShape.BoxSides.All, 120, 0, "M0,0h100v50h-100z")]
        [InlineData((int)BoxShape.BoxSides.All, 20, 4, "M12,2h76a10,5 0 0 1 10,5v36a10,5 0 0 1 -10,5h-76a10,5 0 0 1 -10-5v-36a10,5 0 0 1 10-5z")]
        [InlineData((int)BoxShape.BoxSides.None, 20, 4, "M2,2h96v46h-96z")]
        public void BoxCornersAndStrokeInset(int sides, int cornerWidth, int strokeWidth, string path)
        {
            BoxShape box = new BoxShape()
            {
                Bounds = new Rectangle() { xmax = 100, ymax = 50 },
                CornerWidth = cornerWidth,
                CornerHeight = 10,
                Sides = (BoxShape.BoxSides)sides
            };
            Style style = new Style();
            style.PaintingInfo.StrokeAlpha = 255;
            style.PaintingInfo.StrokeThickness = strokeWidth;

            // Only the path data is checked, not the attributes before it.
            Assert.EndsWith(" d=\"" + path + "\"/>", SvgWriter.BuildBoxElement("b", style, box));
        }

        [Fact]
        public void TextLineIsEscapedTextWithFontClass()
        {
            Tag tag = new Tag("f", "Arial", 12, 1, 1);
            TextLine line = new TextLine() { Text = "a<b", Coordinates = new[] { 0, 5, -2 }, Location = P(0, 12), Tag = tag };
            line.Style.PaintingInfo.FillAlpha = 255;
            line.Style.PaintingInfo.FillBrush.Red = 255;

            // The negative x is joined to the one before it with no space, and with stroke alpha
            // at zero only the fill is written.
            Assert.Equal("<text x=\"0 5-2\" y=\"12\" class=\"f\" fill=\"rgb(255,0,0)\" xml:space=\"preserve\">a&lt;b</text>",
                new Document().ParagraphToString(line, new TXObteZo.SVGGenerator()));
            // Italic 1 and bold 1 are expected as "bold italic".
            Assert.Equal(".f{font:bold italic 12px Arial;}", SvgWriter.BuildCssRule(tag));
            // A line with no text writes nothing.
            Assert.Equal(string.Empty, new Document().ParagraphToString(new TextLine(), new TXObteZo.SVGGenerator()));
        }

        [Fact]
        public void ShapeOnTextLineCarriesCharactersAndBounds()
        {
            Document document = new Document() { ID = "d" };
            document.FirstLine = new TextLine()
            {
                Text = "\"&",
                Location = P(3, 4),
                Extent = new System.Drawing.Size(-5, 1),
                FirstShape = new LineShape()
            };

            // Both the quote and the ampersand are escaped, and the negative extent follows the
            // location with no separator.
            Assert.Contains(" tx:char=\"&quot;&amp;\" tx:bounds=\"3,4-5\"",
                SvgWriter.BuildDocument(document, new TXObteZo.SVGGenerator()));
        }

        [Fact]
        public void PaintingWritesFillAndStroke()
        {
            Style style = new Style();
            style.PaintingInfo.FillBrush = new Brush() { Red = 1, Green = 2, Blue = 3 };
            style.PaintingInfo.FillAlpha = 128;
            style.PaintingInfo.StrokeBrush = new Brush() { Red = 4, Green = 5, Blue = 6 };
            style.PaintingInfo.StrokeAlpha = 51;
            style.PaintingInfo.StrokeThickness = 1.5f;
            style.PaintingInfo.Dashes = new[] { 3, 1 };

            // Every attribute appears, in fill, stroke, width, dash order.
            Assert.Equal(" fill=\"rgb(1,2,3)\" fill-opacity=\"0.5019608\" stroke=\"rgb(4,5,6)\" stroke-opacity=\"0.2\"" +
                " stroke-width=\"1.5\" stroke-dasharray=\"3 1\"", style.GetPaintingString());
        }

        /// <summary>
        /// An opaque alpha writes no opacity attribute. A zero stroke width drops the stroke even
        /// when it is opaque, and zero alphas leave only fill none.
        /// </summary>
        [Theory]
        [InlineData(0u, 0u, 1f, " fill=\"none\"")]
        [InlineData(255u, 255u, 0f, " fill=\"rgb(0,0,0)\"")]
        [InlineData(255u, 255u, 2f, " fill=\"rgb(0,0,0)\" stroke=\"rgb(0,0,0)\" stroke-width=\"2\"")]
        public void PaintingLeavesOutWhatIsNotSeen(uint fillAlpha, uint strokeAlpha, float strokeWidth, string expected)
        {
            Style style = new Style();
            style.PaintingInfo.FillAlpha = fillAlpha;
            style.PaintingInfo.StrokeAlpha = strokeAlpha;
            style.PaintingInfo.StrokeThickness = strokeWidth;

            Assert.Equal(expected, style.GetPaintingString());
        }

        [Fact]
        public void PageClipCutsExcludedOverlapAsHole()
        {
            Page page = ClipPage(1);
            page.Sections.Add(new Page.PageSection() { Mode = Page.PageSection.SectionMode.Exclude });
            page.Sections[1].Rectangles.Add(new Rectangle() { x = 5, y = 5, xmax = 20, ymax = 20 });

            // The excluded part is clipped to the overlap, 5,5 to 10,10, and cut out under the
            // evenodd rule.
            Assert.Equal("<clipPath id=\"c\"><path clip-rule=\"evenodd\" d=\"M0,0h10v10h-10zM5,5h5v5h-5z\"/></clipPath>",
                SvgWriter.BuildClipPath(page));
        }

        [Fact]
        public void PageClipIgnoresExcludedRectangleThatOnlyTouches()
        {
            Page page = ClipPage(1);
            page.Sections.Add(new Page.PageSection() { Mode = Page.PageSection.SectionMode.Exclude });
            page.Sections[1].Rectangles.Add(new Rectangle() { x = 10, xmax = 20, ymax = 10 });

            // This rectangle shares only the edge at x 10, so no hole or clip rule is written.
            Assert.Equal("<path d=\"M0,0h10v10h-10z\"/>", page.Content);
        }

        /// <summary>
        /// Type 0 clips nowhere, type 1 clips both the element and the group, and type 2 clips only
        /// the group.
        /// </summary>
        [Theory]
        [InlineData(0, "<path id=\"k\" d=\"M0,0l10,0-10,10z\"/>", "v")]
        [InlineData(1, "<path id=\"k\" clip-path=\"url(#c)\" d=\"M0,0l10,0-10,10z\"/>", "<g clip-path=\"url(#c)\">v</g>")]
        [InlineData(2, "<path id=\"k\" d=\"M0,0l10,0-10,10z\"/>", "<g clip-path=\"url(#c)\">v</g>")]
        public void ClipTypeDecidesWhereClipApplies(int clipType, string element, string wrapped)
        {
            Page page = ClipPage(clipType);
            // The type bytes are copied from the other path tests; the expected data fixes how
            // they are written.
            ClipShape shape = new ClipShape() { ClipPath = page, Points = new[] { P(0, 0), P(10, 0), P(0, 10) }, Types = new byte[] { 6, 2, 3 } };

            Assert.Equal(element, SvgWriter.BuildClipElement("k", null, shape));
            Assert.Equal(wrapped, SvgWriter.WrapInClipGroup(page, "v"));
        }

        [Fact]
        public void GroupDrawsContentAgainThroughEachTileFilter()
        {
            Document document = new Document() { FirstTile = new Tile() { ID = "t", Bounds = new Rectangle() { xmax = 10, ymax = 20 } } };
            string filter = SvgWriter.AddIdPrefix("Vt");

            // The filter id is the prefixed "V" plus the tile ID. The content is wrapped in a
            // group with id x and drawn again through the filter by a use.
            Assert.Equal("<defs><filter id=\"" + filter + "\" filterUnits=\"userSpaceOnUse\" x=\"0\" y=\"0\" width=\"10\" height=\"20\">" +
                "<feColorMatrix values=\"-1 0 0 0 1 0-1 0 0 1 0 0-1 0 1 0 0 0 1 0\"/></filter></defs>" +
                "<g id=\"x\">B</g><g filter=\"url(#" + filter + ")\"><use xlink:href=\"#x\"/></g>",
                SvgWriter.BuildGroup(document, new StringBuilder("B")));

            // Without tiles, only the defs go in front of the content.
            Assert.Equal("<defs><clipPath id=\"c\"><path d=\"M0,0h10v10h-10z\"/></clipPath></defs>B",
                SvgWriter.BuildGroup(new Document() { ClipPath = ClipPage(1) }, new StringBuilder("B")));
        }

        [Fact]
        public void MaskedInversionUsesFilledPathAndSharedFilter()
        {
            string mask = SvgWriter.WrapMask(SvgWriter.BuildFilledPath(new[] { P(0, 0), P(10, 0), P(0, 10) }, new byte[] { 6, 2, 3 }));

            // The mask id is fixed as MI and the path is filled white.
            Assert.Equal("<mask id=\"MI\"><path fill=\"white\" d=\"M0,0l10,0-10,10z\"/></mask>", mask);
            // The generic filter's id is the one both references name.
            Assert.Contains("<filter id=\"V\">", SvgWriter.ColorMatrixFilterDef);
            Assert.Contains(SvgWriter.FilterReferenceFormat, SvgWriter.BuildMaskedUse());
        }

        [Fact]
        public void RootDeclaresTxNamespaceOnlyForFile()
        {
            Rectangle bounds = new Rectangle() { x = 1, y = 2, xmax = 11, ymax = 22 };

            // Width 10 and height 20 are xmax minus x and ymax minus y; passing true adds the tx
            // namespace.
            Assert.Equal("<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" xmlns:tx=\"https://www.vendor.example\"" +
                " x=\"1\" y=\"2\" width=\"10\" height=\"20\"><defs>d</defs></svg>", SvgWriter.WrapSvgRoot(bounds, SvgWriter.WrapDefs("d"), true));
            Assert.DoesNotContain("xmlns:tx", SvgWriter.WrapSvgRoot(bounds, "d", false));
        }

        [Fact]
        public void ImageIsBase64DataUri()
        {
            Picture picture = new Picture() { ID = "i", Width = 2, Height = 3, Type = ImageType.png, Data = new byte[] { 1, 2, 3 } };

            // AQID is the base64 of the bytes 1, 2 and 3.
            Assert.Equal("<image id=\"i\" width=\"2\" height=\"3\" xlink:href=\"data:image/png;base64,AQID\"/>",
                SvgWriter.BuildImageElement(picture));
        }

        [Fact]
        public void OutsideSvgBecomesSymbolOverGroup()
        {
            string[] parts = SvgWriter.SplitSvgDocument(
                "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"96pt\" height=\"50%\" id=\"a\"><rect/></svg>", 300, 300);

            // Part zero is a format string, where {0} takes the id attribute and {1} the content.
            // With a target of 300 by 300, 96pt becomes 128 at 96 units per inch and 50% becomes
            // 150.
            Assert.Equal("<symbol id=\"s\"  width=\"300\" height=\"300\" viewBox=\"0 0 128 150\"><use xlink:href=\"#g\"/></symbol>",
                string.Format(parts[0], " id=\"s\"", SvgWriter.BuildUseReference("g")));
            // Part one keeps the inner content and the namespace but drops the width, height and
            // id.
            Assert.Equal("<g id=\"g\" xmlns=\"http://www.w3.org/2000/svg\"><rect/></g>", SvgWriter.WrapGroupWithId(parts[1], "g"));

            // A decimal length reads the same where the culture writes a decimal comma.
            CultureInfo current = CultureInfo.CurrentCulture;
            // Under German culture 1.5in must still read as 144 and 0.5in as 48.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.EndsWith(" viewBox=\"0 0 144 48\">{1}</symbol>",
                    SvgWriter.SplitSvgDocument("<svg xmlns=\"x\" width=\"1.5in\" height=\"0.5in\"><rect/></svg>", 10, 10)[0]);
            }
            finally
            {
                CultureInfo.CurrentCulture = current;
            }
        }

        /// <summary>
        /// An existing viewbox, whatever its case, is kept as viewBox. Otherwise one is made from
        /// the width and height, here 3pc as 48 and 2in by 1in as 192 by 96. A root without xmlns
        /// is also accepted.
        /// </summary>
        [Theory]
        [InlineData("<svg xmlns=\"x\" width=\"1in\" viewbox=\"0 0 5 5\"><rect/></svg>", " viewBox=\"0 0 5 5\">")]
        [InlineData("<svg xmlns=\"x\" width=\"3pc\" height=\"2em\"><rect/></svg>", " viewBox=\"0 0 48 500\">")]
        [InlineData("<svg width=\"2in\" height=\"1in\"><rect/></svg>", " viewBox=\"0 0 192 96\">")]
        public void OutsideSvgViewBoxIsKeptOrMade(string svg, string viewBox)
        {
            Assert.EndsWith(viewBox + "{1}</symbol>", SvgWriter.SplitSvgDocument(svg, 10, 10)[0]);
        }

        [Fact]
        public void SymbolsAndMasksAreWrittenAndUsed()
        {
            Symbol symbol = new Symbol() { ID = "s", Location = P(5, 6), Scale = 2, PredefinedSymbol = PredefinedSymbols.Anchor };
            Mask mask = new Mask() { ID = "m", Location = P(1, 2), ClipPath = ClipPage(1) };

            Assert.Equal("<symbol id=\"s\">" + SymbolIcons.GetSymbolSvg(PredefinedSymbols.Anchor) + "</symbol>", SvgWriter.BuildSymbolElement(symbol));
            Assert.StartsWith("<symbol id=\"s\"><path d=\"M8,1.2", SvgWriter.BuildSymbolElement(symbol));
            // The use places the symbol by its Location and then scales it by Scale.
            Assert.Equal("<use xlink:href=\"#s\" transform=\"translate(5,6) scale(2)\"/>", SvgWriter.BuildSymbolWithSize(symbol));
            // The clip path reference uses the page ID c, not the mask ID.
            Assert.Equal("<use xlink:href=\"#m\" clip-path=\"url(#c)\" transform=\"translate(1,2)\"/>", SvgWriter.BuildMaskElement(mask));
        }

        /// <summary>
        /// After the first absolute point, the path moves by relative steps: h for a horizontal
        /// step and l for the rest.
        /// </summary>
        [Fact]
        public void PathDataIsRelativeAfterFirstPoint()
        {
            Assert.Equal("M5,5h10l-10,10z", SvgWriter.BuildPathData(new[] { new[] { P(5, 5), P(15, 5), P(5, 15) } }));
            Assert.Equal("M1,2h10v20h-10z", SvgWriter.BuildRectanglePath(new Rectangle() { x = 1, y = 2, xmax = 11, ymax = 22 }));
            // Relative to origin 1,1, the point 3,-4 becomes 2,-5 and is written with no comma.
            Assert.Equal("0,1 2-5", SvgWriter.BuildPointList(new[] { P(1, 2), P(3, -4) }, P(1, 1)));
            Assert.Equal("x1=\"0\" y1=\"1\" x2=\"2\" y2=\"3\"", SvgWriter.BuildLineCoordinates(P(1, 2), P(3, 4), P(1, 1)));
        }

        /// <summary>
        /// Each expected string fixes how a sequence of type bytes maps to path commands and
        /// subpaths.
        /// </summary>
        [Theory]
        [InlineData(new[] { 0, 0, 10, 0, 0, 10 }, new byte[] { 6, 2, 3 }, "M0,0l10,0-10,10z")]
        [InlineData(new[] { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6 }, new byte[] { 6, 4, 4, 4, 4, 4, 5 }, "M0,0c1,1 2,2 3,3 1,1 2,2 3,3z")]
        [InlineData(new[] { 0, 0, 5, 0, 5, 5, 10, 10, 15, 10, 15, 10 }, new byte[] { 6, 2, 3, 6, 2, 1 }, "M0,0l5,0 0,5zm10,10l5,0z")]
        public void PathCommandsFollowPointTypes(int[] coordinates, byte[] types, string expected)
        {
            // The flat coordinate array is read as x,y pairs, so its length must be even.
            Point[] points = new Point[coordinates.Length / 2];
            for (int i = 0; i < points.Length; i++)
                points[i] = P(coordinates[2 * i], coordinates[2 * i + 1]);

            Assert.Equal(expected, string.Concat(SvgWriter.BuildPathCommands(points, types)));
        }
    }
}
