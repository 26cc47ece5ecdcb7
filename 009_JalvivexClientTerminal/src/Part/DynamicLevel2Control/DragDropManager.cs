/*
 * Lets the user drag orders from one price line of a quote pile to another. The drag container
 * calls TestCanDrag and TestCanDrop as the mouse moves and raises begin-drag and drop events.
 * Begin-drag records the source price. Each drop test clears the highlight on the line under the
 * previous mouse position and highlights the new line when its price differs from the source
 * price. On drop, the model moves the orders between the two prices. If the pile's lines update
 * during a drag, the drag is cancelled when the source line no longer holds draggable orders.
 */
using System;
using System.Windows;
using System.Windows.Resources;
using Jalvivex.ClientTerminal.Part.DynamicLevel2Control.DragDrop;
using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
   public class DragDropManager : IDragDropTester
   {
      /// <summary>
      /// Field initializers run before this body, so the open-hand and closed-hand resource cursors
      /// set here replace the Cross and Hand cursors in canDrag and canDrop for every returned test
      /// result.
      /// </summary>
      public DragDropManager(QuotesPileView pile, IDragableOrders model, DrawingVisualsDragDropContainer dragContainer)
      {
         this.pile = pile;
         this.model = model;
         this.dragContainer = dragContainer;

         dragContainer.OnBeginDragVisual += OnBeginDragVisual;
         dragContainer.OnDropVisual += OnDropVisual;

         pile.QuoteLinesUpdated += OnPileUpdated;

         StreamResourceInfo resource = Application.GetResourceStream(new Uri("Resources/openhand.cur", UriKind.Relative));
         canDrag.Cursor = new Cursor(resource.Stream);

         StreamResourceInfo resource2 = Application.GetResourceStream(new Uri("Resources/closedhand.cur", UriKind.Relative));
         canDrop.Cursor = new Cursor(resource2.Stream);
      }

      private void OnBeginDragVisual(object sender, DrawingVisualBeginDragEventArgs beginDragEventArgs)
      {
         QuoteLineView line = GetLine(beginDragEventArgs.GetPosition);
         // This price is kept for the whole drag: each drop test compares hovered lines with it,
         // and the drop moves orders away from it.
         priceBeingDragged = line.Price;
      }

      private void OnDropVisual(object sender, DrawingVisualDropEventArgs drawingVisualDropEventArgs)
      {
         QuoteLineView line = GetLine(drawingVisualDropEventArgs.GetDropPosition);

         if (drawingVisualDropEventArgs.DropAllowed)
         {
            model.MoveOrders(priceBeingDragged, line.Model.Price);
         }

         UnHighlightDropPlace(line);
         pile.Redraw();
      }

      public DragTestResult TestCanDrag(Func<IInputElement, Point> getRelativePosition)
      {
         // The position is stored so the first TestCanDrop call can find and unhighlight the line
         // under the point where the drag started.
         lastMousePosition = getRelativePosition(pile);

         QuoteLineView line = GetLine(getRelativePosition);
         if (line == null)
            return canNotDrag;

         if (line.Model.HasDragableOrders)
            return canDrag;

         return canNotDrag;
      }

      public DropTestResult TestCanDrop(Func<IInputElement, Point> getRelativePosition)
      {
         // This is read before lastMousePosition is overwritten, so it returns the line the
         // previous test highlighted; reversing the order would leave that highlight in place.
         QuoteLineView previousLineUnderDrop = GetLine(ref lastMousePosition);
         lastMousePosition = getRelativePosition(pile);
         QuoteLineView newLine = GetLine(getRelativePosition);

         bool allow = OnDropPositionChanged(newLine, previousLineUnderDrop);

         if (!allow)
            return canNotDrop;
         return canDrop;
      }

      private bool OnDropPositionChanged(QuoteLineView newLine, QuoteLineView previousLineUnderDrop)
      {
         UnHighlightDropPlace(previousLineUnderDrop);

         bool allow = CanDropOn(newLine);
         if (allow)
            HighlightDropPlace(newLine);

         pile.Redraw();

         return allow;
      }

      private bool CanDropOn(QuoteLineView line)
      {
         if (line == null)
            return false;

         // Dropping on the source price is refused: while 10.5 is dragged, hovering the 10.5 line
         // returns false and hovering 10.6 returns true.
         if (line.Model.Price.Equals(priceBeingDragged))
            return false;

         return true;
      }

      private QuoteLineView GetLine(Func<IInputElement, Point> getRelativePosition)
      {
         Point underPoint = getRelativePosition(pile);
         return GetLine(ref underPoint);
      }

      private QuoteLineView GetLine(ref Point underPoint)
      {
         return pile.GetQuoteLineViewByCoord(ref underPoint);
      }

      private void OnPileUpdated()
      {
         // During a drag, if the line at the source price no longer has draggable orders, the drag
         // is cancelled instead of refreshed.
         if (dragContainer.IsDragMode && !model.GetLineAt(priceBeingDragged).HasDragableOrders)
         {
            dragContainer.CancelDrag();
            return;
         }

         dragContainer.Refresh();
      }

      private static void HighlightDropPlace(QuoteLineView line)
      {
         if (line != null)
            line.UnderDropPoint = true;
      }

      private static void UnHighlightDropPlace(QuoteLineView line)
      {
         if (line != null)
            line.UnderDropPoint = false;
      }

      private readonly QuotesPileView pile;
      private readonly IDragableOrders model;
      private readonly DrawingVisualsDragDropContainer dragContainer;


      private double priceBeingDragged;
      private Point lastMousePosition;

      private readonly DragTestResult canDrag = new DragTestResult { CanDrag = true, Cursor = Cursors.Cross };
      private readonly DragTestResult canNotDrag = new DragTestResult { CanDrag = false };
      private readonly DropTestResult canDrop = new DropTestResult { CanDrop = true, Cursor = Cursors.Hand };
      private readonly DropTestResult canNotDrop = new DropTestResult { CanDrop = false, Cursor = null };
   }
}
