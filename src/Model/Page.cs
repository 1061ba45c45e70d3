/*
 * A clip region built from sections of rectangles, each section either included or excluded; ID
 * names the clipPath and ClipType selects where the clip applies.
 */
using System.Collections.Generic;

namespace App.Symbols.Model
{
    internal class Page
    {
        internal string ID;
        internal int ClipType;
        internal List<PageSection> Sections = new List<PageSection>();

        internal string Content
        {
            // Built again on every read from the current sections.
            get { return SvgWriter.BuildPageClip(this); }
        }

        internal class PageSection
        {
            internal enum SectionMode
            {
                Include,
                Exclude
            }

            /// <summary>
            /// The default is Include, the first value of the enum.
            /// </summary>
            internal SectionMode Mode;
            internal List<Rectangle> Rectangles = new List<Rectangle>();
        }
    }
}
