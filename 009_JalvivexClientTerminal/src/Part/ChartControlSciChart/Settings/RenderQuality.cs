/*
 * Chart render quality levels with explicit values 0 to 2, each carrying the display name shown
 * for it.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    public enum RenderQuality
    {
        [UniversalDisplayName("Fast")]
        Fast = 0,

        [UniversalDisplayName("High")]
        High = 1,

        [UniversalDisplayName("DirectX (one window only)")]
        D3D10 = 2,
    }
}
