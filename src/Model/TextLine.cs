using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace App.Symbols.Model
{
    internal class TextLine
    {
        internal TextLine Next;
        internal Shape FirstShape;
        internal int Hash;
        internal Point Location;
        internal Size Extent;
        internal string Text;
        internal int[] Coordinates;
        internal Tag Tag;
        internal Style Style = new Style();

        internal bool HasCharacters
        {
            get { return !string.IsNullOrEmpty(Text); }
        }

        /// <summary>
        /// The text XML-escaped. EscapeXmlChars reads UTF-16 from unmanaged memory, so the text is
        /// copied there for the call and freed after it.
        /// </summary>
        internal string Characters
        {
            get
            {
                IntPtr text = Marshal.StringToHGlobalUni(Text);
                try
                {
                    return SvgWriter.EscapeXmlChars(text, Text.Length);
                }
                finally
                {
                    Marshal.FreeHGlobal(text);
                }
            }
        }
    }
}
