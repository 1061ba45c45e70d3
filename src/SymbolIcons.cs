/*
 * Maps a predefined symbol to SVG markup text, returning the stored fragment for the anchor symbol
 * and an empty string for any other value.
 */
using System;
using NorvoZo.SVGGenerator;

namespace App.Symbols
{
	internal class SymbolIcons
	{
		/// <summary>
		/// Static field returned as-is, so every anchor lookup yields the same string instance.
		/// </summary>
		private static string AnchorSymbol = "<path d=\"M8,1.2c0.8,0,1.4,0.6,1.4,1.4S8.8,4,8,4S6.6,3.4,6.6,2.6S7.2,1.2,8,1.2M8,0.2c-1.3,0-2.4,1.1-2.4,2.4S6.7,5,8,5s2.4-1.1,2.4-2.4S9.3,0.2,8,0.2L8,0.2zM12.9,10c-0.6,2.2-2.6,3.8-4.9,3.8S3.7,12.2,3.1,10H1.3c0.6,3.2,3.4,5.7,6.7,5.7s6.1-2.4,6.7-5.7H12.9zM2.3,8.1L0.2,10.2 4.4,10.2M13.7,8.1L11.6,10.2 15.7,10.2\"/><path d=\"M7,4.3h2v10h-2z\"/>";

		#region internal methods...
		internal static string GetSymbolSvg(PredefinedSymbols predefinedSymbol)
		{
			if (predefinedSymbol == PredefinedSymbols.Anchor)
				return SymbolIcons.AnchorSymbol;

			// Any other enum value falls through to an empty string instead of throwing.
			return String.Empty;
		}
		#endregion
	}
}
