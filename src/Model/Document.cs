/*
 * The root of a document: a chain of text lines starting at FirstLine, with Painting as the style
 * for the whole group.
 */
using System.Collections.Generic;

namespace App.Symbols.Model
{
    internal class Document : Group
    {
        internal string ID;
        internal TextLine FirstLine;
        internal Dictionary<int, int> HashCodes = new Dictionary<int, int>();
        internal Style Painting = new Style();

        internal string ParagraphToString(TextLine line, TXObteZo.SVGGenerator generator)
        {
            // A line without text yields an empty string, so a line that carries only shapes adds
            // no text element.
            if (!line.HasCharacters)
                return string.Empty;

            return SvgWriter.BuildTextElement(line.Characters, line.Coordinates, line.Location.y,
                line.Tag, line.Style);
        }
    }
}
