/*
 * Internal attribute carrying one Type, given to its constructor and exposed read-only; it
 * declares no AttributeUsage, so the default usage rules apply.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Themes
{
    internal class WpfApplicationClassAttribute : Attribute
    {
        public Type WpfApplicationType { get; }

        public WpfApplicationClassAttribute(Type wpfApplicationType)
        {
            WpfApplicationType = wpfApplicationType;
        }
    }
}
