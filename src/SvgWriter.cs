/*
 * Builds SVG markup as strings from the drawing model: root and group wrappers, clip paths,
 * filters and masks, shape elements, text, images, symbols and the path data behind them. Most
 * methods fill fixed format templates held in static fields, and many fractional values are
 * written with an en-US culture so the decimal separator stays a dot. BuildDocument walks the text
 * lines and turns each shape into an element through CreateShapeElement, which emits a use
 * reference instead when the generator has already cached an equal shape. Filter ids and shape ids
 * go through AddIdPrefix, so a definition and the reference to it match only when both are built
 * here. SplitSvgDocument and GetSizeAsPixels turn an outside SVG document into a symbol template
 * plus its inner content.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Text.RegularExpressions;

namespace App.Symbols
{
    using App.Symbols.Model;

    class SvgWriter
    {
        /// <summary>
        /// Prepended by AddIdPrefix; the filter ids built in BuildFilterElement and
        /// BuildFilterGroup only match because both use this same prefix.
        /// </summary>
        static readonly string escapeCharPrefix = "𝒯✗_";
        /// <summary>
        /// Fixed culture for float output, so 1.5 is written as "1.5" whatever the thread culture
        /// is.
        /// </summary>
        static CultureInfo culture = new CultureInfo("en-US");

        /// <summary>
        /// Added to the root only when WrapSvgRoot is told it writes a file; it declares the tx
        /// prefix that the tx:char and tx:bounds attributes from BuildLineAttributes use.
        /// </summary>
        static string XMLNS_TX = " xmlns:tx=\"https://www.vendor.example\"";

        static string SVG_RECTANGLE_PATH = "M{0}h{1}v{2}h-{1}z";
        /// <summary>
        /// The corner variant puts an arc after each edge and writes the bottom and left lengths
        /// after a literal minus, so all four lengths are passed as positive numbers.
        /// </summary>
        static string SVG_RECTANGLE_PATH_CORNERS = "M{0}h{1}{2}v{3}{4}h-{5}{6}v-{7}{8}z";
        /// <summary>
        /// {0} holds the two radii, followed by rotation 0, large-arc flag 0 and sweep flag 1; {1}
        /// is the relative end point.
        /// </summary>
        static string SVG_ARC_PATH = "a{0} 0 0 1 {1}";
        /// <summary>
        /// Writes x, y, width and height attributes, not a viewBox attribute.
        /// </summary>
        static string SVG_VIEWBOX_FORMAT = "x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\"";
        static string SVG_FILL_COLOR_FORMAT = " fill={0}";
        static string SVG_FILLOPACITY_FORMAT = " fill-opacity=\"{0}\"";
        static string SVG_STROKE_FORMAT2 = " stroke={0}{1}{2}{3}";
        static string SVG_STROKE_OPACITY_FORMAT = " stroke-opacity=\"{0}\"";
        static string SVG_STROKE_WIDTH_FORMAT = " stroke-width=\"{0}\"";
        static string SVG_STROKE_DASH_FORMAT = " stroke-dasharray=\"{0}\"";
        /// <summary>
        /// The color template carries its own quotes, so the fill and stroke templates insert it
        /// without adding quotes.
        /// </summary>
        static string SVG_COLOR_FORMAT = "\"rgb({0},{1},{2})\"";
        static string SVG_POINTS_FORMAT = " x=\"{0}\" y=\"{1}\"";
        static string SVG_CLASS_FORMAT = " class=\"{0}\"";
        static string SVG_CLASS_CSS = ".{0}{{{1}}}";
        static string SVG_NONE = "\"none\"";

        static string VALUE_FORMAT = "{0},{1}";
        static string VALUE_FORMAT2 = "{0}{1}";
        static string VALUE_FORMAT_BOUNDS = "{0},{1}";
        static string VALUE_FORMAT_BOUNDS2 = "{0}{1}";

        static string SVG_POLYGON_PATH_LINETO = "l{0}";
        static string SVG_POLYGON_PATH_BEZIER = "c{0}";
        static string SVG_POLYGON_POINT = " {0}";
        static string SVG_POLYGON_POINT_FIRST = "{0}";
        static string SVG_PATH_CLOSE = "z";
        static string SVG_GROUP_FORMAT = "<g{0}>{1}</g>";
        /// <summary>
        /// A cubic segment takes three points, two control points and its end, which
        /// BuildPathCommands counts to know when a segment ends.
        /// </summary>
        static int SVG_POLYGON_BEZIER_COUNT = 3;

        static string SVG_POLYGON_PATH_M = "M{0}";
        static string SVG_POLYGON_PATH_m = "m{0}";
        static string SVG_POLYGON_PATH_h = "h{0}";
        static string SVG_POLYGON_PATH_v = "v{0}";
        static string SVG_POLYGON_PATH_l = "l{0}";

        static string SVG_GRAPHICSELEMENT_CLIPPATH_FORMAT = " clip-path=\"url(#{0})\"";
        static string SVG_GROUP_CLIPPATH_FORMAT = "<g clip-path=\"url(#{0})\">{1}</g>";
        static string SVG_ID_FORMAT = " id=\"{0}\"";
        static string SVG_USE_FORMAT = "<use xlink:href=\"#{0}\"{1} x=\"{2}\" y=\"{3}\"/>";
        static string SVG_USE_FORMAT_SYMBOL = "<use xlink:href=\"#{0}\"{1}{2}/>";
        static string SVG_USE_FORMAT_GENERIC = "<use xlink:href=\"#{0}\"/>";
        static string SVG_USE_TRANSLATE_FORMAT = " transform=\"translate({0})\"";
        static string SVG_USE_TRANSLATE_SCALE_FORMAT = " transform=\"translate({0}) scale({1})\"";
        static string SVG_USE_POINT_FORMAT = " transform=\"translate({0})\"";
        static string SVG_LINE_FORMAT2 = "x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{3}\"";
        static string SVG_TEXT_CHAR_FORMAT = " tx:char=\"{0}\"";
        static string SVG_TEXT_BOUNDS_FORMAT = " tx:bounds=\"{0},{1}\"";
        static string SVG_TEXT_BOUNDS_FORMAT2 = " tx:bounds=\"{0}{1}\"";
        /// <summary>
        /// Units GetSizeAsPixels looks for; em and ex are matched but have no conversion there.
        /// </summary>
        static string SVG_CONVERSION_UNIT = "(em)|(ex)|(px)|(in)|(cm)|(mm)|(pt)|(pc)|(%)";
        static string SVG_DEFS = "<defs>{0}</defs>";
        static string SVG_CLIPPATH_DEFS = "<clipPath id=\"{0}\">{1}</clipPath>";
        static string SVG_PATH_FILLRULE_EVENODD = " clip-rule=\"evenodd\"";

        /// <summary>
        /// {1} receives the x, y, width and height attributes from BuildFilterElement; with
        /// userSpaceOnUse those are user coordinates.
        /// </summary>
        static string SVG_NEGATIVE_FILTER = "<filter id=\"{0}\" filterUnits=\"userSpaceOnUse\" {1}>" + 
            "<feColorMatrix values=\"-1 0 0 0 1 0" +
            "-1 0 0 1 0 0-1 0 1 0 0 0 1 0\"/>" +
            "</filter>";

        static string SVG_NEGATIVE_STYLE = "<g filter=\"url(#{0})\">" +
            "<use xlink:href=\"#x\"/></g>";

        /// <summary>
        /// Defs first, then the content in a group with the fixed id x, then the filtered groups
        /// that draw it again through #x.
        /// </summary>
        static string SVG_NEGATIVE_FORMAT = "{0}<g id=\"x\">{1}</g>{2}";

        /// <summary>
        /// A filter with the fixed id V, which both SVG_NEGATIVE_USE and SVG_MASK_USE refer to.
        /// </summary>
        static string SVG_NEGATIVE_FILTER_GENERIC = "<filter id=\"V\"><feColorMatrix values=\"-1 0 0 0 1 0" +
            "-1 0 0 1 0 0-1 0 1 0 0 0 1 0\"/></filter>";

        static string SVG_NEGATIVE_USE = " filter=\"url(#V)\"";

        static string SVG_MASK_DEFS = "<mask id=\"MI\">{0}</mask>";

        static string SVG_MASK_USE = "<use href=\"#content\" mask=\"url(#MI)\" filter=\"url(#V)\"/>";

        static string SVG_TEXT_FORMAT = "<text{0}{1}{2} xml:space=\"preserve\">{3}</text>";
        static string SVG_LINE_FORMAT = "<line{0}{1}{2}{3} {4}/>";
        static string SVG_PATH_FORMAT = "<path{0}{1}{2}{3} d=\"{4}\"/>";
        static string SVG_POLYGON_FORMAT = "<polygon{0}{1}{2}{3} points=\"{4}\"/>";
        static string SVG_POLYLINE_FORMAT = "<polyline{0}{1}{2}{3} points=\"{4}\"/>";

        /// <summary>
        /// {0} is followed by a space and {1}, so {1} must bring the rest of the start tag
        /// including its closing '&gt;', as SplitSvgDocument arranges.
        /// </summary>
        static string SVG_SYMBOL_FORMAT = "<symbol{0} {1}</symbol>";
        static string SVG_SYMBOL_FORMAT2 = "<symbol{0}>{1}</symbol>";

        static string SVG_IMAGE_FORMAT = "<image{0} width=\"{1}\" height=\"{2}\" xlink:href=\"{3}\"/>";
        static string IMAGE_BASE64_FORMAT = "data:image/{0};base64,{1}";
        static string SVG_BASEFRAG_FORMAT = "<g id=\"{0}\" {1}</g>";

        /// <summary>
        /// Needs at least one character between "&lt;svg" and '&gt;', so a bare "&lt;svg&gt;" does
        /// not match.
        /// </summary>
        static Regex svgTagRegEx = new Regex(@"\<svg[^>]+>");
        static Regex closingSvgTagRegEx = new Regex(@"\</svg");
        static string SVG_DOCUMENT_FORMAT = @"<svg xmlns=""http://www.w3.org/2000/svg"" xmlns:xlink=""http://www.w3.org/1999/xlink""{0} {1}>{2}</svg>";

        /// <summary>
        /// The (^|\s) anchor keeps these from matching inside longer names such as stroke-width;
        /// the lookaround versions below capture only the text between the quotes.
        /// </summary>
        static Regex viewboxRegEx = new Regex(@"(^|\s)view[Bb]ox\s*=\s*['""][^'""]+['""]");
        static Regex widthRegEx = new Regex("(^|\\s)width\\s*=\\s*['\"][^'\"]+['\"]");
        static Regex heightRegEx = new Regex("(^|\\s)height\\s*=\\s*['\"][^'\"]+['\"]");
        static Regex regExWidth = new Regex("(?<=((^|\\s)width\\s*=\\s*['\"]))[^'\"]+(?=(['\"]))");
        static Regex regExHeight = new Regex("(?<=((^|\\s)height\\s*=\\s*['\"]))[^'\"]+(?=(['\"]))");

        /// <summary>
        /// Used to remove the source root's id so the reused attributes carry none.
        /// </summary>
        static Regex idRegex = new Regex("(^|\\s)id\\s*\\=['\"][^\"]+['\"]");

        /// <summary>
        /// These properties give other classes in the assembly some of the private templates; the
        /// pair formats put a comma between two values and the concat formats join them directly.
        /// </summary>
        internal static string PointPairFormat
        {
            get { return VALUE_FORMAT; }
        }

        internal static string PairConcatFormat
        {
            get { return VALUE_FORMAT2; }
        }

        internal static string PointPairFormatAlt
        {
            get { return VALUE_FORMAT_BOUNDS; }
        }

        internal static string PairConcatFormatAlt
        {
            get { return VALUE_FORMAT_BOUNDS2; }
        }

        internal static string RectanglePathFormat
        {
            get { return SVG_RECTANGLE_PATH; }
        }

        internal static string RgbColorFormat
        {
            get { return SVG_COLOR_FORMAT; }
        }

        internal static string NoneFillFormat
        {
            get { return SVG_NONE; }
        }

        internal static string ColorMatrixFilterDef
        {
            get { return SVG_NEGATIVE_FILTER_GENERIC; }
        }

        internal static string FilterReferenceFormat
        {
            get { return SVG_NEGATIVE_USE; }
        }

        /// <summary>
        /// Position and size come from bounds: x=10, y=20, xmax=110, ymax=70 give x="10" y="20"
        /// width="100" height="50".
        /// </summary>
        internal static string WrapSvgRoot(Rectangle bounds, string content, bool isFile)
        {
            float pbx = bounds.x;
            float pby = bounds.y;
            float w = bounds.xmax - bounds.x;
            float h = bounds.ymax - bounds.y;

            string viewBox = string.Format(SVG_VIEWBOX_FORMAT, pbx.ToString(culture), pby.ToString(culture), w.ToString(culture), h.ToString(culture));

            // create final document
            return string.Format(SVG_DOCUMENT_FORMAT, (isFile ? XMLNS_TX : string.Empty),
                viewBox, content);
        }

        internal static string WrapDefs(string value)
        {
            return string.Format(SVG_DEFS, value);
        }

        /// <summary>
        /// The page ID becomes the clipPath id that WrapInClipGroup and BuildClipPathAttribute
        /// point to with url(#...).
        /// </summary>
        internal static string BuildClipPath(Page clipPath)
        {
            return string.Format(SVG_CLIPPATH_DEFS, clipPath.ID, clipPath.Content);
        }

        internal static string AddIdPrefix(string value)
        {
            return escapeCharPrefix + value;
        }

        /// <summary>
        /// Each include rectangle becomes a closed subpath, and each overlap of an include with an
        /// exclude rectangle becomes another. With more than one subpath the evenodd rule applies,
        /// so an area covered twice falls outside: include 0,0–100,100 with exclude 50,50–200,200
        /// adds 50,50–100,100, and that corner is cut away.
        /// </summary>
        internal static string BuildPageClip(Page element)
        {
            List<Point[]> paths = new List<Point[]>();

            List<Rectangle> include;
            List<Rectangle> exclude;
            GetRectanglesByType(element, out include, out exclude);

            foreach (Rectangle rec in include)
                paths.Add(rec.CreatePath());

            // An exclude area is only drawn where it overlaps an include rectangle, so an exclude
            // lying outside every include has no effect.
            foreach (Rectangle rec in include)
                foreach (Rectangle rec2 in exclude)
                {
                    Rectangle newRect;
                    if (IntersectRectangle(out newRect, rec2, rec))
                        paths.Add(newRect.CreatePath());
                }

            string allElements = BuildPathData(paths.ToArray());

            // A single subpath needs no fill rule; with no include rectangles the path data is
            // empty.
            string tag = paths.Count > 1 ?
                SVG_PATH_FILLRULE_EVENODD : string.Empty;

            return string.Format(SVG_PATH_FORMAT, string.Empty, string.Empty,
                string.Empty, tag, allElements);
        }

        /// <summary>
        /// Edges that only touch do not overlap: p spanning 0..10 and q 10..20 on x give false. For
        /// p 0,0–100,100 and q 50,20–200,80 the result is 50,20–100,80. On false, result is a
        /// default Rectangle.
        /// </summary>
        static bool IntersectRectangle(out Rectangle result, 
            Rectangle p, Rectangle q)
        {
            if (IsEmpty(p) || IsEmpty(q) ||
                ((p.x >= q.xmax) || (q.x >= p.xmax)) ||
                ((p.y >= q.ymax) || (q.y >= p.ymax)))
            {
                result = new Rectangle();
                return false;
            }

            result = new Rectangle();
            result.x = Math.Max(p.x, q.x);
            result.xmax = Math.Min(p.xmax, q.xmax);
            result.y = Math.Max(p.y, q.y);
            result.ymax = Math.Min(p.ymax, q.ymax);

            return true;
        }

        /// <summary>
        /// Zero width or height counts as empty, so xmax equal to x is empty.
        /// </summary>
        static bool IsEmpty(Rectangle p)
        {
            return p.xmax - p.x <= 0 || 
                p.ymax - p.y <= 0;
        }

        /// <summary>
        /// Rectangles of an Exclude section go to exclude; every other mode counts as include. Each
        /// list keeps section order.
        /// </summary>
        static void GetRectanglesByType(Page element, out 
            List<Rectangle> include, out List<Rectangle> exclude)
        {
            include = new List<Rectangle>();
            exclude = new List<Rectangle>();

            foreach (Page.PageSection sub in element.Sections)
            {
                foreach (Rectangle rec in sub.Rectangles)
                {
                    if (sub.Mode == 
                        Page.PageSection.SectionMode.Exclude)
                    {
                        exclude.Add(rec);
                        continue;
                    }

                    include.Add(rec);
                }
            }
        }

        /// <summary>
        /// The id is the prefix plus "V" plus the tile ID, the same id BuildFilterGroup builds for
        /// that tile; a null ID leaves just "V". Bounds 0,0–200,100 give a filter region x="0"
        /// y="0" width="200" height="100".
        /// </summary>
        internal static string BuildFilterElement(Tile background)
        {
            string id = AddIdPrefix("V" + background.ID?.ToString());

            Rectangle rec = background.Bounds;
            int x = rec.x;
            int y = rec.y;
            int xmax = rec.xmax;
            int ymax = rec.ymax;

            string viewBox = string.Format(SVG_VIEWBOX_FORMAT, x.ToString(culture),
                y.ToString(culture), (xmax - x).ToString(culture), (ymax - y).ToString(culture));

            string svg = string.Format(SVG_NEGATIVE_FILTER, id, viewBox);

            return svg;
        }

        /// <summary>
        /// italic and bold count only when exactly 1, and bold is written first: size 12, both
        /// flags and name N give "font:bold italic 12px N;". The name is XML-escaped but not
        /// quoted.
        /// </summary>
        internal static string BuildFontStyle(IntPtr fontName, int length, int size, int italic, int bold)
        {
            string font = EscapeXmlChars(fontName, length);
            bool isItalic = (italic == 1);
            bool isBold = (bold == 1);
            return "font:" + (isBold ? "bold " : string.Empty) + (isItalic ? "italic " : string.Empty) + 
                size.ToString() + "px " + font + ";";
        }

        internal static string BuildFilledPath(Point[] pointArray, byte[] types)
        {
            // string.Concat joins the absolute start move and the remaining commands; when no
            // point had type 6 the first part is null and counts as empty.
            string path = string.Concat(BuildPathCommands(pointArray, types));

            return string.Format(SVG_PATH_FORMAT,
                string.Empty, string.Empty, string.Empty, " fill=\"white\"", path);
        }

        internal static string WrapMask(string content)
        {
            return string.Format(SVG_MASK_DEFS, content);
        }

        /// <summary>
        /// The use element draws the element with id content through mask MI from WrapMask and
        /// filter V from ColorMatrixFilterDef; no method here writes an element with id content.
        /// </summary>
        internal static string BuildMaskedUse()
        {
            return SVG_MASK_USE;
        }

        /// <summary>
        /// Draws the group with the fixed id x, which BuildGroup gives the content, through this
        /// tile's filter; the id is built as in BuildFilterElement so the reference finds it.
        /// </summary>
        internal static string BuildFilterGroup(Tile background)
        {
            string id = AddIdPrefix("V" + background.ID?.ToString());

            string rectangle = string.Format(SVG_NEGATIVE_STYLE, id);

            return rectangle;
        }

        /// <summary>
        /// A positive ClipType wraps value in a clipped group; a null page or ClipType of zero or
        /// below returns value unchanged. BuildClipPathAttribute, by contrast, acts only on
        /// ClipType 1.
        /// </summary>
        internal static string WrapInClipGroup(Page element, string value)
        {
            if (element != null && element.ClipType > 0)
                return string.Format(SVG_GROUP_CLIPPATH_FORMAT, element.ID, value);

            return value;
        }

        internal static string BuildGroup(Group document, StringBuilder svg)
        {
            string defs = document.GetSVGString();

            // With tiles the content goes into the group with id x, followed by the ToSVG output
            // of each tile along the Next chain; the builder is not changed on this path.
            if (document.FirstTile != null)
            {
                StringBuilder filterGroups = new StringBuilder();

                for (Tile bg = document.FirstTile; bg != null; bg = bg.Next)
                    filterGroups.Append(bg.ToSVG());

                string baseFragment =
                    string.Format(SVG_NEGATIVE_FORMAT, defs, svg.ToString(), filterGroups.ToString());

                return baseFragment;
            }

            // Without tiles, the group's defs go in front of the content. This changes the
            // caller's builder.
            svg.Insert(0, defs);
            return svg.ToString();
        }

        /// <summary>
        /// Lines are written in order. If the painting string is not empty, everything is wrapped
        /// in one group; the template puts that string right after "&lt;g", so it must start with a
        /// space.
        /// </summary>
        internal static string BuildDocument(Document document, TXObteZo.SVGGenerator generator)
        {
            StringBuilder baseElement = new StringBuilder();

            TextLine line;
            for (line = document.FirstLine; line != null;
                line = line.Next)
            {
                Shape shape = line.FirstShape;
                if (shape != null)
                {
                    // A suffix is added only when the line has several shapes, giving .0, .1, .2
                    // and so on; a lone shape gets none.
                    bool hasNext = shape.Next != null;

                    int j = 0;
                    while (shape != null)
                    {
                        // line has multiple shapes
                        string suffix = hasNext ? "." + j.ToString() : string.Empty;
                        j++;

                        string shapeElement = CreateShapeElement(shape, document, line, generator, suffix);
                        baseElement.Append(shapeElement);

                        shape = shape.Next;
                    }
                }
                else
                {
                    // A line without shapes is written entirely by the document's
                    // ParagraphToString.
                    string element = document.ParagraphToString(line, generator);
                    baseElement.Append(element);
                }
            }

            string outputString = document.Painting.GetPaintingString();
            if (string.IsNullOrEmpty(outputString))
                return baseElement.ToString();

            return string.Format(SVG_GROUP_FORMAT, outputString, baseElement.ToString());
        }

        static string CreateShapeElement(Shape shape, Document document, 
            TextLine line, TXObteZo.SVGGenerator generator, string suffix)
        {
            // The hash code is the cache key, so two shapes with the same hash code share one
            // element, even on different lines.
            int hashCode = shape.GetHashCode();

            // Stored before the cache check, so the line's entry is set whether the shape is new
            // or reused.
            document.HashCodes[line.Hash] = hashCode;

            string lineAttributes = BuildLineAttributes(line);

            // A cached shape is not written again: a use element names the ID the first shape got
            // and places it at this line's location with this line's tx attributes.
            if (generator.ElementCache.Contains(hashCode))
                return BuildUseElement(generator.ElementCache[hashCode] as Shape,
                    line.Location, lineAttributes);

            // The ID joins the document ID, the line hash and the suffix: document 4, line hash
            // 77, second shape gives the prefix plus "4_77.1". It is set before caching so later
            // use elements can name it.
            shape.ID = AddIdPrefix(document.ID?.ToString() + "_" + line.Hash.ToString() + suffix);
            generator.ElementCache.Add(hashCode, shape);

            // Every shape is built with a null style, so no painting is written and
            // BuildBoxElement uses no stroke inset.
            switch (shape.Type)
            {
                case ShapeType.Line:
                    return BuildLineElement(shape.ID.ToString(), null, shape as LineShape, lineAttributes);

                case ShapeType.Clip:
                    return BuildClipElement(shape.ID.ToString(), null, shape as ClipShape, lineAttributes);

                case ShapeType.Polygon:
                    return BuildPolygonElement(shape.ID.ToString(), null, shape as PolygonShape, lineAttributes);

                case ShapeType.Polyline:
                    return BuildPolylineElement(shape.ID.ToString(), null, shape as PolylineShape, lineAttributes);

                case ShapeType.Box:
                    return BuildBoxElement(shape.ID.ToString(), null, shape as BoxShape, lineAttributes);
            }

            // Other shape types write nothing, although the shape has already been given an ID and
            // cached.
            return string.Empty;

        }

        internal static string BuildImageElement(Picture image)
        {
            // An empty ID leaves out the id attribute, and the image's ToString result becomes the
            // xlink:href value.
            string id = BuildIdAttribute(image.ID.ToString());
            string value = image.ToString();

            return string.Format(SVG_IMAGE_FORMAT, id, image.Width, image.Height, value);
        }

        internal static string BuildImageDataUri(ImageType imageType, byte[] rawData)
        {
            // Base64 turns every three bytes into four characters, so 300 bytes give 400; the enum
            // name becomes the subtype after "image/".
            string base64String = Convert.ToBase64String(rawData);

            return string.Format(IMAGE_BASE64_FORMAT,
                imageType.ToString(), base64String);
        }

        /// <summary>
        /// The template order is id, caller attributes such as the tx attributes, painting,
        /// translate, then the shape's own string. A null style writes no painting and a shape at
        /// 0,0 writes no transform.
        /// </summary>
        internal static string BuildLineElement(string id, Style style, 
            LineShape lineElement, string customProperties = "")
        {
            // <line>
            string tag = BuildIdAttribute(id);
            string painting = style != null ? 
                style.GetPaintingString() : string.Empty;
            string transform = BuildTranslate(lineElement.Location);
            string attributes = lineElement.ToString();

            return string.Format(SVG_LINE_FORMAT, tag, customProperties,
                painting, transform, attributes);
        }

        /// <summary>
        /// Here the clip-path reference takes the third slot and painting the fourth, and no
        /// translate is written; the reference appears only when ClipType is 1.
        /// </summary>
        internal static string BuildClipElement(string id, Style style, 
            ClipShape clipElement, string customProperties = "")
        {
            // <path>
            string tag = BuildIdAttribute(id);
            string clipPath = BuildClipPathAttribute(clipElement.ClipPath);
            string painting = style != null ? 
                style.GetPaintingString() : string.Empty;
            string attributes = clipElement.ToString();

            return string.Format(SVG_PATH_FORMAT, tag, customProperties, 
                clipPath, painting, attributes);
        }

        /// <summary>
        /// Same layout as BuildLineElement, with the polygon's string as the points attribute.
        /// </summary>
        internal static string BuildPolygonElement(string id, Style style, 
            PolygonShape polygonElement, string customProperties = "")
        {
            // <polygon>
            string tag = BuildIdAttribute(id);
            string painting = style != null ? 
                style.GetPaintingString() : string.Empty;
            string transform = BuildTranslate(polygonElement.Location);
            string attributes = polygonElement.ToString();

            return string.Format(SVG_POLYGON_FORMAT, tag, customProperties,
                painting, transform, attributes);
        }

        internal static string BuildPolylineElement(string id, Style style, 
            PolylineShape polylineElement, string customProperties = "")
        {
            // <polyline>
            string tag = BuildIdAttribute(id);
            string painting = style != null ? 
                style.GetPaintingString() : string.Empty;
            string transform = BuildTranslate(polylineElement.Location);
            string attributes = polylineElement.ToString(); 

            return string.Format(SVG_POLYLINE_FORMAT, tag, customProperties,
                painting, transform, attributes);
        }

        /// <summary>
        /// Boxes with no rounded sides take their data from ToViewBoxString; rounded ones from
        /// CreatePolygonPath.
        /// </summary>
        internal static string BuildBoxElement(string id, 
            Style style, BoxShape boxElement, string customProperties = "")
        {
            // <path>
            string tag = BuildIdAttribute(id);
            string painting = style != null ? 
                style.GetPaintingString() : string.Empty;
            string transform = BuildTranslate(boxElement.Location);
            // A stroke is drawn centred on the outline, so the box is inset by half its width. The
            // cast comes before the division: thickness 5 gives 2 and 3.9 gives 1. No style, a
            // stroke alpha of 0 or a zero thickness gives 0.
            int truncateOffset = style != null && style.PaintingInfo.StrokeAlpha > 0 && style.PaintingInfo.StrokeThickness > 0f 
                ? (int)style.PaintingInfo.StrokeThickness / 2 : 0;
            string attributes = boxElement.Sides == BoxShape.BoxSides.None ? 
                boxElement.ToViewBoxString(truncateOffset) : CreatePolygonPath(boxElement, truncateOffset);
            return string.Format(SVG_PATH_FORMAT, tag, customProperties, 
                painting, transform, attributes);
        }

        /// <summary>
        /// The path runs top edge, top-right corner, right edge, bottom-right, bottom edge,
        /// bottom-left, left edge, top-left, and each arc uses half the corner width and height as
        /// radii.
        /// </summary>
        static string CreatePolygonPath(BoxShape element, int offset = 0)
        {
            // The inset applies on both sides: bounds 0..100 by 0..60 with offset 2 give 96 by 56
            // starting at 2,2.
            int new_offset = offset *  2;

            int width = element.Bounds.xmax - element.Bounds.x - new_offset;
            int height = element.Bounds.ymax - element.Bounds.y - new_offset;

            Point point = new Point()
            {
                x = element.Bounds.x + offset,
                y = element.Bounds.y + offset,

            };
            // The start point goes through Truncate with the element's location, the same location
            // BuildBoxElement writes as the translate.
            point = point.Truncate(element.Location);

            // Integer halves: a corner width of 21 gives a radius of 10.
            int quadrant_width = element.CornerWidth / 2;
            int quadrant_height = element.CornerHeight / 2;

            string topEdge, rightEdge, bottomEdge, leftEdge;

            string topRightArc = string.Empty,
                bottomRightArc = string.Empty,
                bottomLeftArc = string.Empty,
                topLeftArc = string.Empty;

            // With all corners rounded, each edge loses the full corner size, one radius per end:
            // 96 by 56 with corners 20 by 10 gives top and bottom edges of 76, left and right of
            // 46, and arcs of 10 by 5.
            if (element.Sides == BoxShape.BoxSides.All)
            {
                width -= element.CornerWidth;
                topEdge = bottomEdge = width.ToString(culture);
                height -= element.CornerHeight;
                leftEdge = rightEdge = height.ToString(culture);

                topLeftArc = CreateArcPath(quadrant_width,
                    quadrant_height, BoxShape.BoxSides.TopLeft);

                topRightArc = CreateArcPath(quadrant_width,
                    quadrant_height, BoxShape.BoxSides.TopRight);

                bottomRightArc = CreateArcPath(quadrant_width,
                    quadrant_height, BoxShape.BoxSides.BottomRight);

                bottomLeftArc = CreateArcPath(quadrant_width,
                    quadrant_height, BoxShape.BoxSides.BottomLeft);

                // The path starts one radius right of the left side, so the closing top-left arc
                // ends back at the start before z.
                point = new Point() { x = point.x + quadrant_width, y = point.y };
            }
            else
            {
                
                // Each rounded corner shortens the two edges meeting at it by one radius:
                // offsetWidth is for the top, offsetQWidth for the bottom, offsetHeight for the
                // left and offsetQHeight for the right.
                int offsetWidth = 0,
                    offsetQWidth = 0,
                    offsetHeight = 0,
                    offsetQHeight = 0;

                // Only a rounded top-left corner moves the start, since the path begins on the top
                // edge.
                if ((element.Sides & BoxShape.BoxSides.TopLeft) == BoxShape.BoxSides.TopLeft)
                {
                    topLeftArc = CreateArcPath(quadrant_width,
                        quadrant_height,
                        BoxShape.BoxSides.TopLeft);

                    offsetWidth += quadrant_width;
                    offsetHeight += quadrant_height;
                    point = new Point() { x = point.x + quadrant_width, y = point.y };
                }   
                if ((element.Sides & BoxShape.BoxSides.TopRight) == 
                    BoxShape.BoxSides.TopRight)
                {
                    topRightArc = CreateArcPath(quadrant_width, 
                        quadrant_height,
                        BoxShape.BoxSides.TopRight);

                    offsetWidth += quadrant_width;
                    offsetQHeight += quadrant_height;
                }
                if ((element.Sides & BoxShape.BoxSides.BottomRight) == 
                    BoxShape.BoxSides.BottomRight)
                {
                    bottomRightArc = CreateArcPath(quadrant_width, 
                        quadrant_height,
                        BoxShape.BoxSides.BottomRight);

                    offsetQWidth += quadrant_width;
                    offsetQHeight += quadrant_height;
                }
                if ((element.Sides & BoxShape.BoxSides.BottomLeft) == 
                    BoxShape.BoxSides.BottomLeft)
                {
                    bottomLeftArc = CreateArcPath(quadrant_width, 
                        quadrant_height,
                        BoxShape.BoxSides.BottomLeft);

                    offsetQWidth += quadrant_width;
                    offsetHeight += quadrant_height;
                }

                // Example: 96 by 56, radii 10 by 5, top-left and bottom-right rounded gives top
                // and bottom edges of 86 and left and right of 51. A square corner leaves its arc
                // empty, so its two edges meet directly.
                topEdge = (width - offsetWidth).ToString(culture);

                bottomEdge = (width - offsetQWidth).ToString(culture);

                leftEdge = (height - offsetHeight).ToString(culture);

                rightEdge = (height - offsetQHeight).ToString(culture);

            }

            // width and height are checked as they stand, after the corner subtraction when all
            // corners are rounded and otherwise only after the inset: width 96 with corner width
            // 120 gives -24, and the plain box string is used.
            if (height < 0 || width < 0)
                return element.ToViewBoxString(offset);

            string location = point.ToString(); 
            return string.Format(SVG_RECTANGLE_PATH_CORNERS, location, 
                topEdge, topRightArc, rightEdge, bottomRightArc, bottomEdge, bottomLeftArc, leftEdge, topLeftArc);
        }

        /// <summary>
        /// The end point moves one radius along each axis, with signs following the clockwise path:
        /// top-right +x,+y, bottom-right -x,+y, bottom-left -x,-y, top-left +x,-y. Any other value
        /// ends at 0,0.
        /// </summary>
        static string CreateArcPath(int x, int y, 
            BoxShape.BoxSides quadrantType)
        {
            Point result = new Point()
            {
                x = x,
                y = y
            }, result2 = new Point()
            {
                x = 0,
                y = 0
            };

            switch (quadrantType)
            {
                case BoxShape.BoxSides.TopLeft:
                    result2 = new Point()
                    {
                        x = x,
                        y = -y
                    };
                    break;
                case BoxShape.BoxSides.TopRight:
                    result2 = new Point()
                    {
                        x = x,
                        y = y
                    };
                    break;
                case BoxShape.BoxSides.BottomRight:
                    result2 = new Point()
                    {
                        x = -x,
                        y = y
                    };
                    break;
                case BoxShape.BoxSides.BottomLeft:
                    result2 = new Point()
                    {
                        x = -x,
                        y = -y
                    };
                    break;
            }

            return string.Format(SVG_ARC_PATH, result.ToString(), result2.ToString());
        }

        /// <summary>
        /// Returns a symbol template and the inner content. The template keeps literal {0} and {1}
        /// placeholders for a later string.Format. The content is the root's leftover attribute
        /// text, ending with its '&gt;', followed by the trimmed body between the first svg start
        /// tag and the last closing tag.
        /// </summary>
        internal static string[] SplitSvgDocument(string originalSVG, int width, int height)
        {
            // The input needs a matching start tag and at least one closing tag; otherwise the
            // Substring below or the closing-tag index throws.
            Match svgTagStartMatch = svgTagRegEx.Match(originalSVG);
            MatchCollection svgTagClosingMatch = closingSvgTagRegEx.Matches(originalSVG);

            // Drops "<svg" and the one character after it, leaving the attributes and the closing
            // '>'.
            string svgTagContentSubstring = svgTagStartMatch.Value.Substring(5, svgTagStartMatch.Length - 5);

            // Sizes are read before those attributes are stripped below.
            Match widthMatch = regExWidth.Match(svgTagContentSubstring);
            Match heightMatch = regExHeight.Match(svgTagContentSubstring);
            Match viewBoxMatch = viewboxRegEx.Match(svgTagContentSubstring);

            // The symbol template writes its own width, height and viewBox, so these are removed
            // from the reused attributes.
            svgTagContentSubstring = widthRegEx.Replace(svgTagContentSubstring, string.Empty);
            svgTagContentSubstring = heightRegEx.Replace(svgTagContentSubstring, string.Empty);
            svgTagContentSubstring = viewboxRegEx.Replace(svgTagContentSubstring, string.Empty);
            svgTagContentSubstring = idRegex.Replace(svgTagContentSubstring, string.Empty);

            string symbolTagAttributes;

            // A source viewBox is kept, spelled viewBox; Trim drops the whitespace the pattern may
            // have taken in front of it.
            if (viewBoxMatch.Success)
            {
                symbolTagAttributes = string.Format(" width=\"{0}\" height=\"{1}\" {2}>",
                    width, height, viewBoxMatch.Value.Replace('b', 'B').Trim());
            }
            else
            {
                // Without a viewBox, one is made from the document's own size in pixels, with 500
                // for a missing or unconvertible size: width="2in" and no height give viewBox="0 0
                // 192 500". A percentage is taken of the width or height passed in.
                float? docWidth = null;
                if (widthMatch.Success)
                    docWidth = GetSizeAsPixels(widthMatch.Value, width);

                if (!docWidth.HasValue)
                    docWidth = 500;

                float? docHeight = null;
                if (heightMatch.Success)
                    docHeight = GetSizeAsPixels(heightMatch.Value, height);

                if (!docHeight.HasValue)
                    docHeight = 500;

                symbolTagAttributes =
                    string.Format(" width=\"{0}\" height=\"{1}\" viewBox=\"0 0 {2} {3}\">",
                    width, height,
                    docWidth.Value.ToString(culture),
                    docHeight.Value.ToString(culture));
            }

            string newOriginalSVG = string.Format(SVG_SYMBOL_FORMAT,
                "{0}", symbolTagAttributes + "{1}");

            // Taking the last closing tag keeps nested svg elements inside the body.
            int svgIndex = svgTagStartMatch.Index + svgTagStartMatch.Length;
            int svgLastIndex = svgTagClosingMatch[svgTagClosingMatch.Count - 1].Index - svgIndex;

            string innerContent = svgTagContentSubstring + originalSVG.Substring(svgIndex,
                svgLastIndex).Trim();

            return new string[] { newOriginalSVG, innerContent };
        }

        /// <summary>
        /// The template has no '&gt;' after the id, so value must start with the rest of the start
        /// tag including its '&gt;'.
        /// </summary>
        internal static string WrapGroupWithId(string value, string id)
        {
            return string.Format(SVG_BASEFRAG_FORMAT, id, value);
        }

        /// <summary>
        /// Converts an SVG length to pixels. It returns null when a unit is present but the number
        /// does not parse, or the unit is em, ex or one that is not handled. The number is parsed
        /// with the invariant culture; a value with no unit throws if it is not a number.
        /// </summary>
        static float? GetSizeAsPixels(string size, float containerSize)
        {
            // The first unit found in the lower-cased text picks the case and the text before it
            // is the number: "12px" gives 12, "2in" 192, "10mm" about 37.8 and "1pc" 16.
            Match m = Regex.Match(size.ToLower(), SVG_CONVERSION_UNIT);
            if (m.Success)
            {
                float k;
                if (float.TryParse(size.Substring(0, m.Index).Trim(), CultureInfo.InvariantCulture, out k))
                {
                    switch (m.Value)
                    {
                        case "px":
                            return (k);
                        case "in":
                            return (k * 96);
                        case "cm":
                            return ((k * 96) / 2.54f);
                        case "mm":
                            return ((k * 96) / 25.4f);
                        case "pt":
                            // A point is 1/72 in, so 96pt gives 128.
                            return ((k * 96) / 72);
                        case "pc":
                            return ((k * 96 * 12) / 72);
                        case "%":
                            // A percentage of containerSize, so 50% of 300 gives 150.
                            return ((k * containerSize) / 100f);
                    }
                }

                return null;
            }

            // Without a unit the whole text must be a number: "250" gives 250, while "abc" throws
            // a FormatException.
            return float.Parse(size.Trim(),
                    CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A clip-path reference is added only when the mask's clip has ClipType 1.
        /// </summary>
        internal static string BuildMaskElement(Mask mask)
        {
            string clipPath = BuildClipPathAttribute(mask.ClipPath);
            string transform = string.Format(SVG_USE_TRANSLATE_FORMAT, mask.Location.ToString());

            return string.Format(SVG_USE_FORMAT_SYMBOL, mask.ID, clipPath, transform);
        }

        internal static string BuildUseReference(string id)
        {
            return string.Format(SVG_USE_FORMAT_GENERIC, id);
        }

        internal static string BuildSymbolElement(Symbol symbol)
        {
            string id = BuildIdAttribute(symbol.ID.ToString());
            string value = symbol.ToString();

            return string.Format(SVG_SYMBOL_FORMAT2, id, value);
        }

        internal static string BuildSymbolWithSize(Symbol symbol)
        {
            // The scale uses the en-US culture, so 1.5 stays "1.5" on any thread culture.
            string transform = string.Format(SVG_USE_TRANSLATE_SCALE_FORMAT, symbol.Location.ToString(),
                symbol.Scale.ToString(culture));

            return string.Format(SVG_USE_FORMAT_SYMBOL, symbol.ID, string.Empty, transform);
        }

        internal static string BuildUseElement(Shape shape, Point offset = default(Point), string customProperties = "")
        {
            // A default offset uses the shape's own location; otherwise the offset goes through
            // Truncate with that location.
            Point location = offset.IsEmpty() ? shape.Location :
                offset.Truncate(shape.Location.x, shape.Location.y);

            return string.Format(SVG_USE_FORMAT, shape.ID, customProperties, location.x, location.y);
        }

        internal static string BuildTextElement(string value, 
            int[] coordinates, int y, Tag tag, Style style)
        {
            // <text>
            string points = BuildCoordinateAttributes(coordinates, y);
            string classAttribute = BuildClassAttribute(tag);
            // style is used without a null check, so it must not be null here, unlike in the shape
            // builders.
            string painting = style.GetPaintingString();

            return string.Format(SVG_TEXT_FORMAT, points, classAttribute, 
                painting, value);
        }

        internal static string BuildCssRule(Tag tag)
        {
            // Doubled braces in the template are literal: tag ID 3 with Css "fill:red" gives
            // ".3{fill:red}".
            return string.Format(SVG_CLASS_CSS, tag.ID.ToString(), tag.Css);
        }

        static string BuildLineAttributes(TextLine line)
        {
            if (line.HasCharacters)
            {
                string characters = string.Format(SVG_TEXT_CHAR_FORMAT, line.Characters);
                // Only lines with characters get tx attributes. The comma appears only for a width
                // that is not negative, as a negative width brings its own minus: location L with
                // width 40 gives "L,40", with -40 gives "L-40".
                string bounds = string.Format(line.Extent.Width >= 0 ? SVG_TEXT_BOUNDS_FORMAT : SVG_TEXT_BOUNDS_FORMAT2,
                    line.Location, line.Extent.Width);
                return characters + bounds;
            }

            return string.Empty;
        }

        internal static string BuildClassAttribute(Tag tag)
        {
            if (tag != null)
                return string.Format(SVG_CLASS_FORMAT, tag.ID);

            return string.Empty;
        }

        /// <summary>
        /// Values not below zero get a leading space and negatives none, so [10, -5, 20] gives
        /// x="10-5 20" once the first space is trimmed; an empty array gives x="".
        /// </summary>
        internal static string BuildCoordinateAttributes(int[] coordinates, int y)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (int value in coordinates)
            {
                stringBuilder.Append(value >= 0 ? " " + value.ToString() : value.ToString());
            }

            string xValues = stringBuilder.ToString().TrimStart();

            return string.Format(SVG_POINTS_FORMAT, xValues, y.ToString());
        }

        /// <summary>
        /// An empty color omits fill. Opacity is written only for alpha 1 to 254, as alpha/255: 128
        /// gives about 0.502; alpha 0 or 255 and above writes none.
        /// </summary>
        internal static string BuildFillAttributes(Brush brush, uint alpha)
        {
            string color = brush.GetFillColor(alpha);
            string fill = string.IsNullOrEmpty(color) ? string.Empty : string.Format(SVG_FILL_COLOR_FORMAT, color);
            string opacity = string.Empty;

            if (0u < alpha && alpha < 255u)
            {
                string value = (alpha / 255f).ToString(culture);
                opacity = string.Format(SVG_FILLOPACITY_FORMAT, value);
            }

            return fill + opacity;
        }

        internal static string BuildStrokeAttributes(Brush brush, uint alpha, float width, int[] dashes)
        {
            string stroke = string.Empty;

            // Nothing is written unless alpha and width are both above 0. Opacity follows the same
            // alpha/255 rule as fills.
            if (alpha > 0u && width > 0f)
            {
                string color = brush.GetStrokeColor();
                string opacity = string.Empty;

                if (alpha < 255u)
                {
                    string value = (alpha / 255f).ToString(culture);
                    opacity = string.Format(SVG_STROKE_OPACITY_FORMAT, value);
                }

                string strokeWidth = string.Format(SVG_STROKE_WIDTH_FORMAT, width.ToString(culture));
                string dashArray = string.Empty;

                // Dashes are space-separated: [4, 2] gives "4 2". An empty array writes no dash
                // attribute; a null array throws.
                if (dashes.Length != 0)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    for (int i = 0; i < dashes.Length - 1; i++)
                    {
                        stringBuilder.Append(dashes[i].ToString() + " ");
                    }
                    stringBuilder.Append(dashes[dashes.Length - 1]);

                    dashArray = string.Format(SVG_STROKE_DASH_FORMAT, stringBuilder.ToString());
                }

                stroke = string.Format(SVG_STROKE_FORMAT2, color, opacity, strokeWidth, dashArray);
            }

            return stroke;
        }

        internal static string BuildIdAttribute(string id)
        {
            if (string.IsNullOrEmpty(id))
                return string.Empty;

            return string.Format(SVG_ID_FORMAT, id);
        }

        static string BuildClipPathAttribute(Page clipPath)
        {
            // Only ClipType 1 adds a clip-path to an element, while WrapInClipGroup wraps a group
            // for any positive ClipType.
            if (clipPath != null && clipPath.ClipType == 1)
                return string.Format(SVG_GRAPHICSELEMENT_CLIPPATH_FORMAT, clipPath.ID);

            return string.Empty;
        }

        static string BuildTranslate(Point svgPoint)
        {
            // A point at 0,0 writes no transform.
            if (svgPoint.x != 0 || svgPoint.y != 0)
                return string.Format(SVG_USE_POINT_FORMAT, svgPoint.ToString());

            return string.Empty;
        }

        internal static string BuildLineCoordinates(Point a, Point b, Point svgPoint)
        {
            Point truncatedA = a.Truncate(svgPoint);
            Point truncatedB = b.Truncate(svgPoint);

            return string.Format(SVG_LINE_FORMAT2, truncatedA.x, 
                truncatedA.y, truncatedB.x, truncatedB.y);
        }

        /// <summary>
        /// Points go through Truncate with svgPoint and are joined by single spaces. An empty array
        /// makes the last index -1 and throws.
        /// </summary>
        internal static string BuildPointList(Point[] polyPoints, Point svgPoint = default(Point))
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < polyPoints.Length - 1; i++)
            {
                stringBuilder.Append(polyPoints[i].Truncate(svgPoint.x, svgPoint.y).ToString() + " ");
            }
            stringBuilder.Append(polyPoints[polyPoints.Length - 1].Truncate(svgPoint.x, svgPoint.y).ToString());

            return stringBuilder.ToString();
        }

        /// <summary>
        /// A move to the corner, then relative edges: rec 10,20–40,60 gives width 30, height 40 and
        /// "h30v40h-30z" after the move; z draws the left edge.
        /// </summary>
        internal static string BuildRectanglePath(Rectangle rec)
        {
            int width = rec.xmax - rec.x;
            int height = rec.ymax - rec.y;

            StringBuilder path = new StringBuilder();
            Point start = new Point()
            {
                x = rec.x,
                y = rec.y
            };

            path.Append(string.Format(SVG_POLYGON_PATH_M, start.ToString()));
            path.Append(string.Format(SVG_POLYGON_PATH_h, width));
            path.Append(string.Format(SVG_POLYGON_PATH_v, height));
            path.Append(string.Format(SVG_POLYGON_PATH_h, -width));
            path.Append("z");

            return path.ToString();
        }

        /// <summary>
        /// Writes each point array as a closed subpath. Axis-aligned steps use relative "h" or "v".
        /// A diagonal step uses relative "l". Each array must have at least one point. A repeated
        /// point becomes "v0".
        /// </summary>
        internal static string BuildPathData(Point[][] paths)
        {
            StringBuilder path = new StringBuilder();

            foreach (Point[] points in paths)
            {
                Point lastPoint = points[0];
                path.Append(string.Format(SVG_POLYGON_PATH_M, lastPoint.ToString()));

                for (int i = 1; i < points.Length; i++)
                {
                    Point point = points[i];
                    int dx = point.x - lastPoint.x;
                    int dy = point.y - lastPoint.y;

                    // Axis-aligned steps write only the change: 0,0 to 30,0 gives h30, and then to
                    // 30,40 gives v40.
                    if (dx != 0 && dy != 0)
                        path.Append(string.Format(SVG_POLYGON_PATH_l, point.Truncate(lastPoint).ToString()));
                    else if (dx != 0)
                        path.Append(string.Format(SVG_POLYGON_PATH_h, dx));
                    else
                        path.Append(string.Format(SVG_POLYGON_PATH_v, dy));

                    lastPoint = point;
                }

                path.Append("z");
            }

            return path.ToString();
        }

        /// <summary>
        /// Type 6 starts a subpath, 2 and 3 are line points, 4 and 5 cubic curve points, 1 closes,
        /// and 3 and 5 also close after their point. The first subpath's absolute move is returned
        /// apart from the rest; arrayTypes must be at least as long as pointArray.
        /// </summary>
        internal static string[] BuildPathCommands(Point[] pointArray, byte[] arrayTypes)
        {
            string firstPoint = null;
            StringBuilder allPoints = new StringBuilder();
            bool start = false;
            bool bezier = false;
            int bezierPointCount = 0;
            Point subpathStart = new Point()
            {
                x = 0,
                y = 0
            };
            Point bezierPoint = new Point()
            {
                x = 0,
                y = 0
            };

            for (int j = 0; j < pointArray.Length; j++)
            {
                byte b = arrayTypes[j];
                Point point = pointArray[j];

                // The first start becomes the absolute M, and each later one a relative m from the
                // previous subpath start; both end line and curve runs, so the next segment writes
                // its command letter again.
                if (b == 6)
                {
                    if (string.IsNullOrEmpty(firstPoint))
                    {
                        subpathStart = point;
                        firstPoint = string.Format(SVG_POLYGON_PATH_M, subpathStart.ToString());
                    }
                    else
                    {
                        allPoints.Append(string.Format(SVG_POLYGON_PATH_m, point.Truncate(subpathStart).ToString()));
                        subpathStart = point;
                    }

                    start = false;
                    bezier = false;
                }
                else
                {
                    // The point goes through Truncate with bezierPoint, the reference for the
                    // current segment.
                    Point truncatedPoint = point.Truncate(bezierPoint);

                    // A space separates points inside a run, except before a negative x, whose
                    // minus sign separates the numbers.
                    string format = truncatedPoint.x < 0 ? SVG_POLYGON_POINT_FIRST : SVG_POLYGON_POINT;

                    switch (b)
                    {
                        case 2:
                        case 3:
                            // "l" is emitted only on the first line point of a run. Later points
                            // rely on SVG's implicit repetition of the previous command.
                            if (!start)
                                format = SVG_POLYGON_PATH_LINETO;
                            start = true;

                            if (b == 3)
                                format += SVG_PATH_CLOSE;
                            
                            bezier = false;
                            break;

                        case 4:
                        case 5:
                            // "c" is written only on the first curve point of a run; later triples
                            // rely on SVG repeating the previous command. The counter restarts
                            // here so that every third point ends a segment.
                            if (!bezier)
                            {
                                bezierPointCount = 0;
                                format = SVG_POLYGON_PATH_BEZIER;
                            }
                            bezier = true;

                            if (b == 5)
                                format += SVG_PATH_CLOSE;
                            
                            start = false;
                            break;

                        // The close template has no placeholder, so the point itself is dropped
                        // and only z is written.
                        case 1:
                            format = SVG_PATH_CLOSE;
                            break;
                    }

                    allPoints.Append(string.Format(format, truncatedPoint.ToString()));
                }

                // Outside curves the reference advances with every point. Within a curve it
                // advances only after the third, sixth and later multiples of three, because all
                // three points of a cubic segment share the same start.
                if (!bezier)
                {
                    bezierPoint = point;
                    continue;
                }

                bezierPointCount++;
                if (bezierPointCount % SVG_POLYGON_BEZIER_COUNT == 0)
                    bezierPoint = point;
            }

            return new string[] { firstPoint, allPoints.ToString() };
        }

        /// <summary>
        /// Starts at 17 and multiplies by 31 per byte, adding the byte's value: [1, 2] gives
        /// 17*31+1 = 528, then 528*31+2 = 16370. Empty gives 17, null gives 0, and under default
        /// unchecked arithmetic long buffers wrap around.
        /// </summary>
        internal static int ComputeHash(byte[] buffer)
        {
            if (buffer == null)
                return 0;

            int hash = 17;

            foreach (byte element in buffer)
            {
                hash = hash * 31 + element.GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Reads nChars 16-bit units from ptrString and turns the five XML special characters into
        /// entities; other units are copied unchanged, so surrogate pairs stay intact. nChars of
        /// zero or below gives an empty string.
        /// </summary>
        internal static string EscapeXmlChars(IntPtr ptrString, int nChars)
        {
            StringBuilder sb = new StringBuilder();

            // Each unit is two bytes, so unit i is read at byte offset 2*i.
            int nSizeChar = Marshal.SizeOf(typeof(ushort));

            for (int i = 0; i < nChars; i++)
            {
                ushort nText = (ushort)Marshal.PtrToStructure(ptrString + (i * nSizeChar), typeof(ushort));
                switch (nText)
                {
                    case '"':
                        sb.Append("&quot;");
                        break;
                    case '&':
                        sb.Append("&amp;");
                        break;
                    case '\'':
                        sb.Append("&apos;");
                        break;
                    case '<':
                        sb.Append("&lt;");
                        break;
                    case '>':
                        sb.Append("&gt;");
                        break;
                    default:
                        sb.Append((char)nText);
                        break;
                }
            }

            return sb.ToString();
        }
    }
}
