/*
 * Lays out the panel's non-collapsed children in equal slots along its Orientation. Measuring
 * passes every child the full constraint, keeps the largest desired width and height, and asks for
 * that cell size times the number of non-collapsed children, or for the whole finite constraint on
 * a stretched axis. Arranging ignores the children's own sizes and splits the final size evenly
 * among the counted children, placing them in order; collapsed children get an empty rect.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls
{
    public class UniformStackPanel : StackPanel
    {
        protected override Size MeasureOverride(Size constraint)
        {
            Double maxWidth = 0, maxHeight = 0;
            int count = 0;
            
            foreach (UIElement child in Children)
            {
                // Collapsed children are measured too, but WPF gives them a desired size of zero,
                // so they never raise the maxima.
                child.Measure(constraint);
                Size desiredSize = child.DesiredSize;
                if (desiredSize.Width > maxWidth)
                {
                    // Rounded up, so a child wanting 40.2 makes the maximum 41.
                    maxWidth = Math.Ceiling(desiredSize.Width);
                }
                if (desiredSize.Height > maxHeight)
                {
                    maxHeight = Math.Ceiling(desiredSize.Height);
                }

                if (child.Visibility != Visibility.Collapsed)
                    count++;
            }

            switch (this.Orientation)
            {
                case Orientation.Horizontal:
                    // Example: three visible children whose widest wants 41 give a width of 123.
                    double width = count * maxWidth;
                    switch (this.HorizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                        case HorizontalAlignment.Center:
                        case HorizontalAlignment.Right:
                            return new Size(width, maxHeight);
                        case HorizontalAlignment.Stretch:
                            // Stretch takes the full constraint width when it is finite; under an
                            // unbounded width it falls back to the computed total.
                            return new Size(Double.IsInfinity(constraint.Width) ? width : constraint.Width, maxHeight);
                        default:
                            throw new InvalidOperationException();
                    }
                case Orientation.Vertical:
                    double height = count * maxHeight;
                    switch (this.VerticalAlignment)
                    {
                        case VerticalAlignment.Top:
                        case VerticalAlignment.Center:
                        case VerticalAlignment.Bottom:
                            return new Size(maxWidth, height);
                        case VerticalAlignment.Stretch:
                            return new Size(maxWidth, Double.IsInfinity(constraint.Height) ? height : constraint.Height);
                        default:
                            throw new InvalidOperationException();
                    }
                default:
                    throw new InvalidOperationException();
            }
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            int count = 0;
            foreach (object child in this.Children)
            {
                if (((UIElement)child).Visibility != Visibility.Collapsed)
                    count++;
            }

            double width, height;
            switch (this.Orientation)
            {
                case Orientation.Horizontal:
                    // Slots are floored: 100 wide over three children gives 33 each, leaving 1
                    // unused at the far end.
                    width = Math.Floor(arrangeSize.Width / count);
                    height = arrangeSize.Height;
                    break;
                case Orientation.Vertical:
                    width = arrangeSize.Width;
                    height = Math.Floor(arrangeSize.Height / count);
                    break;
                default:
                    throw new InvalidOperationException();
            }

            double offsetLeft = 0.0, offsetTop = 0.0;
            foreach (UIElement child in this.Children)
            {
                if (child.Visibility == Visibility.Collapsed)
                {
                    // A collapsed child is arranged into an empty rect and does not advance the
                    // offset, so the visible children stay contiguous.
                    child.Arrange(new Rect(0, 0, 0, 0));
                }
                else
                {
                    child.Arrange(new Rect(offsetLeft, offsetTop, width, height));

                    if (this.Orientation == Orientation.Horizontal)
                    {
                        offsetLeft += width;
                    }
                    else
                    {
                        offsetTop += height;
                    }
                }
            }
            // The panel reports the full size it was given, whatever the slots added up to.
            return arrangeSize;
        }
    }
}
