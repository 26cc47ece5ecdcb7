using System;

namespace Jalvivex.ClientTerminal.Framework.Settings.Library {
    /// <summary>
    /// General font style.
    /// </summary>
    [Flags]
    public enum StorableFontStyle {
        /// <summary>Normal text.</summary>
        Regular = 0,

        /// <summary>Italic text.</summary>
        Italic = 1,

        /// <summary>Sheared italic text.</summary>
        Oblique = 2,

        /// <summary>Underlined text.</summary>
        Underline = 4,

        /// <summary>Text with line through the middle.</summary>
        Strikeout = 8,
    }
}
