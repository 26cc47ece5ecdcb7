using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    /// <summary>
    /// Draws a filled or outlined rectangle over an element. It adds itself to the layer on
    /// construction, and Detach removes it.
    /// </summary>
    public class RectangleAdorner : Adorner
    {
        private readonly AdornerLayer adornerLayer;
        private readonly Brush brush;
        private readonly Pen pen;

        public RectangleAdorner(UIElement adornedElement, AdornerLayer adornerLayer, Brush brush, Pen pen) : base(adornedElement)
        {
            // Not hit-testable, so mouse input passes through to the adorned element.
            IsHitTestVisible = false;
            this.adornerLayer = adornerLayer;
            this.brush = brush;
            this.pen = pen;
            this.adornerLayer.Add(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(this.brush, this.pen, this.ComputeRect());
        }

        /// <summary>
        /// The stroke is centred on the edge, so it is inset by half the pen thickness. Thickness 2
        /// on 100x50 gives (1,1,98,48). The size is taken again at each render.
        /// </summary>
        private Rect ComputeRect()
        {
            if (this.pen == null)
            {
                return new Rect(AdornedElement.RenderSize);
            }

            double thickness = this.pen.Thickness;
            return new Rect(new Point(thickness / 2, thickness / 2), new Size(Math.Max(0, AdornedElement.RenderSize.Width - thickness), Math.Max(0, AdornedElement.RenderSize.Height - thickness)));
        }

        public void Detach()
        {
            this.adornerLayer.Remove(this);
        }
    }
}
