using System.Collections.Generic;
using System.Windows.Media;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    /// <summary>
    /// One frozen brush per colour, shared by all windows whatever thread they run on.
    /// </summary>
    public static class BrushManager
    {
        private static readonly Dictionary<Color, SolidColorBrush> brushes = new Dictionary<Color, SolidColorBrush>();

        public static SolidColorBrush GetSolidColorBrush(Color color)
        {
            lock (brushes)
            {
                if (!brushes.TryGetValue(color, out var brush))
                {
                    brush = new SolidColorBrush(color);
                    brush.Freeze();
                    brushes.Add(color, brush);
                }
                return brush;
            }
        }
    }
}
