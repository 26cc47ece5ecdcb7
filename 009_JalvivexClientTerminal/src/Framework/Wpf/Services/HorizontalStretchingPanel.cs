/*
 * Places children side by side in equal-width columns that share the final width, and scales their
 * heights together. Measuring lets each child size freely and, only along an unbounded axis, asks
 * for the summed widths or the tallest height; a bounded axis is claimed whole. Arranging uses the
 * measured sizes for scaling and centres each child vertically in its column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    public class HorizontalStretchingPanel : Panel
    {
        private static readonly Size anySize = new Size(double.PositiveInfinity, double.PositiveInfinity);

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                // Unbounded measuring makes each DesiredSize the child's natural size, which
                // arranging uses to scale heights.
                child.Measure(anySize);
            }
            double width = double.IsInfinity(availableSize.Width)
                ? Children.Cast<UIElement>().Sum(c => c.DesiredSize.Width)
                : availableSize.Width;
            double height = double.IsInfinity(availableSize.Height)
                ? Children.Cast<UIElement>().Select(c => c.DesiredSize.Height).DefaultIfEmpty(0).Max()
                : availableSize.Height;
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            List<Size> sizes = Children.Cast<UIElement>().Select(child => child.DesiredSize).ToList();
            double totalWidth = sizes.Sum(s => s.Width);
            double totalHeight = sizes.Count > 0 ? sizes.Max(s => s.Height) : 0;

            // With no children, or no width or height among them, nothing is arranged.
            if (totalWidth > 0 && totalHeight > 0)
            {
                double availableWidth = finalSize.Width;
                double availableHeight = finalSize.Height;
                int count = Children.Count;
                double xPos = 0;

                double averageWidth = availableWidth / count;
                // Example: a 50-wide column, a 25x10 child and height 30 give scaleX 2 and scaleY
                // 3, so the child gets height 20; when scaleY is the smaller, every child takes
                // the full height.
                double scaleX = sizes.Select(s => averageWidth / s.Width).Min();
                double scaleY = sizes.Select(s => availableHeight / s.Height).Min();
                bool fullHeight = scaleY <= scaleX;
                double scale = Math.Min(scaleX, scaleY);

                // Width is always the column width; only the height follows the scale.
                List<Size> sizesToUse = sizes.Select(s => new Size(averageWidth, fullHeight ? availableHeight : s.Height * scale)).ToList();

                for (int i = 0; i < count; i++)
                {
                    Children[i].Arrange(new Rect(new Point(xPos, (availableHeight - sizesToUse[i].Height) / 2), sizesToUse[i]));
                    xPos += averageWidth;
                }
            }
            return finalSize;
        }
    }
}
