using System.Collections;

namespace TXObteZo
{
    /// <summary>
    /// Holds what is shared across one whole output. ElementCache maps a shape hash to the first
    /// shape written with it, so that later equal shapes become a use of it.
    /// </summary>
    internal class SVGGenerator
    {
        internal Hashtable ElementCache = new Hashtable();
    }
}
