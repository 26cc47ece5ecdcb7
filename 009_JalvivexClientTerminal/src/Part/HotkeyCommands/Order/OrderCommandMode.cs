/*
 * Order command modes: Load is 0 and so the default, LoadAndGo is 1 and shown as Load & Go, and
 * Place is 2, the only one marked Browsable(false).
 */
using Jalvivex.Common.Utils;
using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public enum OrderCommandMode
    {
        [UniversalDisplayName]
        Load,

        [UniversalDisplayName("Load & Go")]
        LoadAndGo,

        [Browsable(false)]
        [UniversalDisplayName]
        Place
    }
}
