/*
 * UI languages. Each entry except Default carries a display name written in its own script, while
 * Default uses the attribute with no argument.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Manager
{
    public enum Language
    {
        [UniversalDisplayName]
        Default,
        [UniversalDisplayName("English, US")]
        EnUs,
        [UniversalDisplayName("Русский, РФ")]
        RuRu,
        [UniversalDisplayName("中文(香港特别行政區)")]
        ZhCn
    }
}
