/*
 * A predefined icon whose SVG is written once as a symbol and then placed through a use at
 * Location, scaled by Scale.
 */
using NorvoZo.SVGGenerator;

namespace App.Symbols.Model
{
    internal class Symbol
    {
        internal string ID;
        internal Point Location;
        internal float Scale;
        internal PredefinedSymbols PredefinedSymbol;

        public override string ToString()
        {
            return SymbolIcons.GetSymbolSvg(PredefinedSymbol);
        }
    }
}
