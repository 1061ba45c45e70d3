/*
 * The icons that SymbolIcons.GetSymbolSvg can return markup for.
 */
namespace NorvoZo.SVGGenerator
{
    internal enum PredefinedSymbols
    {
        Anchor
    }
}
