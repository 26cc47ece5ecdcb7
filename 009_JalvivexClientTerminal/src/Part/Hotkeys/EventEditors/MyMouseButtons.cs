/*
 * Flags enum of mouse buttons used by the hotkey event editors. Each button is its own single bit,
 * so Left | Right gives 0x300000, and any combination can be tested bit by bit.
 */
using System;
using System.ComponentModel;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Hotkeys.EventEditors
{
    [Flags]
    public enum MyMouseButtons
    {
        [UniversalDisplayName]
        Left = 0x100000,
        /// <summary>
        /// None is 0, the empty combination, and Browsable(false) hides it from property grids.
        /// </summary>
        [Browsable(false)]
        [UniversalDisplayName]
        None = 0,
        [UniversalDisplayName]
        Right = 0x200000,
        [UniversalDisplayName]
        Middle = 0x400000,
        [UniversalDisplayName]
        XButton1 = 0x800000,
        [UniversalDisplayName]
        XButton2 = 0x1000000,
    }
}
