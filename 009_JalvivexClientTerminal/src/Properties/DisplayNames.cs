using System.Resources;

namespace Jalvivex.ClientTerminal.Properties
{
    /// <summary>
    /// Display names of types, members and enum values (DisplayNames.resx), keyed as DisplayNameUtils
    /// builds the keys; a missing entry reads as null.
    /// </summary>
    internal static class DisplayNames
    {
        public static ResourceManager ResourceManager { get; } =
            new ResourceManager("Jalvivex.ClientTerminal.Properties.DisplayNames", typeof(DisplayNames).Assembly);
    }
}
