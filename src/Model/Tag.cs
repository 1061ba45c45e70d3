using System;
using System.Runtime.InteropServices;

namespace App.Symbols.Model
{
    /// <summary>
    /// A font written as a CSS class: ID is the class name and Css its declarations.
    /// </summary>
    internal class Tag
    {
        internal string ID;
        internal string Css;

        internal Tag(string id, string fontName, int size, int italic, int bold)
        {
            ID = id;

            IntPtr name = Marshal.StringToHGlobalUni(fontName);
            try
            {
                Css = SvgWriter.BuildFontStyle(name, fontName.Length, size, italic, bold);
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }
    }
}
