/*
 * Level 2 layouts a form can use. Unset is member 0 and so is the default, and Browsable(false)
 * hides it from property grids.
 */
using System.ComponentModel;

using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Level2Form
{
    public enum Level2Type
    {
        [Browsable(false), UniversalDisplayName]
        Unset,
        [UniversalDisplayName]
        Vertical,
        [UniversalDisplayName]
        Horizontal,
        [UniversalDisplayName]
        Dynamic
    }
}
