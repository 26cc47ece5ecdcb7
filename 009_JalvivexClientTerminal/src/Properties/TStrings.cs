using System.Resources;

namespace Jalvivex.ClientTerminal.Properties
{
    /// <summary>
    /// Translations of the texts passed to Strings.T (TStrings.resx), keyed as StringsTUtils builds
    /// the keys; a missing entry reads as null.
    /// </summary>
    internal static class TStrings
    {
        public static ResourceManager ResourceManager { get; } =
            new ResourceManager("Jalvivex.ClientTerminal.Properties.TStrings", typeof(TStrings).Assembly);
    }
}
