/*
 * Builds the list of selectable render qualities on first read and returns the same cached
 * collection afterwards. Fast and High are always offered; D3D10 is added only when
 * Direct3D10CompatibilityHelper reports DirectX 10 support.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using SciChart.Drawing.DirectX.Context.D3D10;

namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    public static class RenderQualities
    {
        private static ICollection<RenderQuality> _available;

        public static ICollection<RenderQuality> Available
        {
            get
            {
                if (_available != null)
                {
                    return _available;
                }
                _available = new List<RenderQuality> {RenderQuality.Fast, RenderQuality.High};
                if (Direct3D10CompatibilityHelper.SupportsDirectX10)
                {
                    _available.Add(RenderQuality.D3D10);
                }
                return _available;
            }
        }
    }
}
