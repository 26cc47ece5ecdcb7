/*
 * Tracks which quote line in a quotes pile is under the mouse and sets its UnderMouse flag. The
 * public Highlight stores the pointer position relative to the pile and resolves it to a line.
 * When the pile's lines are updated, the stored position is resolved again, so the highlight moves
 * to whatever line is now under the same point. Hide clears the highlight. The pile is redrawn
 * only when the highlighted line changes.
 */
using System;
using System.Windows;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    public class MouseSelector
    {
        private readonly QuotesPileView stock;
        private QuoteLineView highlightedLine;
        private Point mousePosition;

        public MouseSelector(QuotesPileView quotesPile)
        {
            stock = quotesPile;
            // Subscribes for the lifetime of the pile; no unsubscribe is shown.
            stock.QuoteLinesUpdated += OnLinesUpdated;
        }

        private void OnLinesUpdated()
        {
            // Only re-resolves while something is highlighted, so after Hide an update does not
            // bring the highlight back.
            if (highlightedLine != null)
                Highlight(ref mousePosition);
        }

        public void Highlight(Func<IInputElement, Point> getRelativePosition)
        {
            mousePosition = getRelativePosition(stock);
            Highlight(ref mousePosition);
        }

        public void Hide()
        {
            Highlight((QuoteLineView)null);
        }

        private void Highlight(ref Point pointInsideStock)
        {
            var lineToHighlight = stock.GetQuoteLineViewByCoord(ref pointInsideStock);
            Highlight(lineToHighlight);
        }

        private void Highlight(QuoteLineView lineToHighlight)
        {
            // Returning early on the same line, including null to null, avoids a redraw on every
            // mouse move within one row.
            if (highlightedLine == lineToHighlight)
                return;

            /* Turning off highlighted line and turning on new  */
            if (highlightedLine != null)
                highlightedLine.UnderMouse = false;
            highlightedLine = lineToHighlight;
            if (highlightedLine != null)
                highlightedLine.UnderMouse = true;

            stock.Redraw();
        }
    }
}
