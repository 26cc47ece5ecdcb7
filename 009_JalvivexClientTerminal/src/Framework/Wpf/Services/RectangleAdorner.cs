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
        private readonly Rect rect;

        public RectangleAdorner(UIElement adornedElement, AdornerLayer adornerLayer, Brush brush, Pen pen) : base(adornedElement)
        {
            // Not hit-testable, so mouse input passes through to the adorned element.
            IsHitTestVisible = false;
            this.adornerLayer = adornerLayer;
            this.brush = brush;
            this.pen = pen;
            // The stroke is centred on the edge, so it is inset by half the pen thickness.
            // Thickness 2 on 100x50 gives (1,1,98,48). The size is taken once, here.
            this.rect = pen == null ? new Rect(AdornedElement.RenderSize) : new Rect(new Point(pen.Thickness / 2, pen.Thickness / 2), new Size(AdornedElement.RenderSize.Width - pen.Thickness, AdornedElement.RenderSize.Height - pen.Thickness));
            this.adornerLayer.Add(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(this.brush, this.pen, this.rect);
        }

        public void Detach()
        {
            this.adornerLayer.Remove(this);
        }
    }
}
