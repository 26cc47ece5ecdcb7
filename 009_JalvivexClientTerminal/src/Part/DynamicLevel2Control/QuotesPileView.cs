/*
 * Keeps a vertical stack of QuoteLineView rows, one price step apart with the highest price at
 * index 0. The stack covers the visible height plus one row of margin at each end and is centered
 * on the best ask, or on the best bid when there is no best ask. A model update either passes new
 * data into the existing rows or, when the center price has drifted far enough, recreates them. A
 * ticker change empties the stack until the next update. Rows only mark themselves dirty; the
 * Rendering handler paints them once per frame until DetachModel unsubscribes it.
 */
using System;
using System.Linq;
using System.Windows;
using Jalvivex.ClientTerminal.Part.DynamicLevel2Control.DragDrop;
using Jalvivex.ClientTerminal.Part.DynamicLevel2Control.Engine;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
	public class QuotesPileView : DrawingVisualsDragDropContainer
	{
		private readonly DynamicLevel2ViewSettings settings;
		private readonly IQuotesPileModel model;
		private double height;
		private bool prevHasPosition;

		public QuotesPileView(DynamicLevel2ViewSettings settings, IQuotesPileModel model)
		{
			this.settings = settings;
			this.model = model;

			model.Updated += OnQuotesUpdated;
			model.TickerChanged += OnTickerChanged;

			System.Windows.Media.CompositionTarget.Rendering += OnRendering;
		}

		private void OnRendering(object sender, EventArgs e)
		{
			foreach (QuoteLineView child in Children)
				child.UpdateAndRedraw();
		}

		/// <summary>
		/// Must be called when the view is discarded, because the static Rendering subscription
		/// otherwise keeps this object reachable and redrawing every frame.
		/// </summary>
		public void DetachModel()
		{
			model.TickerChanged -= OnTickerChanged;
			model.Updated -= OnQuotesUpdated;

			System.Windows.Media.CompositionTarget.Rendering -= OnRendering;
		}

		private void OnQuotesUpdated(object sender, EventArgs eventArgs)
		{
			UpdateQuoteLines();
			FireQuoteLinesUpdated();
		}

		private void OnTickerChanged(object sender, EventArgs eventArgs)
		{
			Children.Clear();
			FireQuoteLinesUpdated();
		}

		public void Redraw()
		{
			RedrawViews();
		}

		/// <summary>
		/// Merges model.Quotes with the rows, assuming both run in descending price order. Quotes
		/// priced above a row are skipped, a quote priced below it ends the search, and a quote
		/// within 1e-12 of it is used. A row with no matching quote gets a free line.
		/// </summary>
		private void RedrawViews()
		{
			var forcePricePrintState = AdjustPricePlacementAccordingToPosition(); // Force redraw price text if we set or reset a room for unrealized text

			using (var enumerator = model.Quotes.GetEnumerator())
			{
				var hasNext = enumerator.MoveNext();

				foreach (QuoteLineView quoteView in Children)
				{
					var price = quoteView.Model.Price;

					QuoteLine model = null;
					while (hasNext)
					{
						var current = enumerator.Current;

						if (current.Price - price >= 1e-12)
						{
							hasNext = enumerator.MoveNext();
							continue;
						}

						if (price - current.Price >= 1e-12)
							break;

						model = current;
						hasNext = enumerator.MoveNext();
						break;
					}

					if (model == null)
						model = ProduceFreeLine(price);

					quoteView.RequestRedraw(model, forcePricePrintState);
				}
			}
		}

		private bool AdjustPricePlacementAccordingToPosition()
		{
			var hasPosition = model.PositionSide != PositionSide.Flat;
			var change = prevHasPosition != hasPosition;
			prevHasPosition = hasPosition;

			if (change)
				settings.SetReservePlaceForUnrealizedText(hasPosition);

			return change;
		}

		private QuoteLineView GetQuoteViewAt(int index)
		{
			if (index < 0 || index >= Children.Count)
				return null;

			return (QuoteLineView) Children[index];
		}

		private double GetCenterPrice()
		{
			return model.BestAskPrice > 0 ? model.BestAskPrice : model.BestBidPrice;
		}

		public QuoteLineView GetQuoteLineViewByCoord(ref Point pointInside)
		{
			if (Children.Count == 0)
				return null;

			if (pointInside.X < 0 || pointInside.Y < 0 || pointInside.X > RenderSize.Width || pointInside.Y > RenderSize.Height)
				return null;

			var topQuoteView = GetQuoteViewAt(0);
			if (topQuoteView == null)
				return null;

			var topOffset = topQuoteView.Offset.Y;
			// With a top row offset of -15, QuoteHeight 20 and y 30, the index is floor(45 / 20) =
			// 2, the third row. An index past either end returns null.
			var relativeQuoteIndex = (int) Math.Floor((pointInside.Y - topOffset)/settings.QuoteHeight);
			return GetQuoteViewAt(relativeQuoteIndex);
		}

		private QuoteLineView CreateEmptyQuoteView(double price)
		{
			return new QuoteLineView(ProduceFreeLine(price), settings)
			{
				Offset = new Vector(0, GetOffsetByPrice(price))
			};
		}

		private bool IsPriceVisible(double price)
		{
			var offset = GetOffsetByPrice(price);
			// A price is kept when its row top lies within one row height beyond either edge, for
			// example between -20 and 420 (exclusive) for height 400 and QuoteHeight 20.
			// Non-positive prices are never shown.
			return offset > -1*settings.QuoteHeight && offset < height + settings.QuoteHeight && price > 0;
		}

		private double GetOffsetByPrice(double price)
		{
			// The center price's row top sits at mid-height. For example, height 400, center 100,
			// step 0.5 and QuoteHeight 20 put price 101 at 200 - 40 = 160.
			return height/2 - (price - GetCenterPrice())*settings.QuoteHeight/model.PriceStep;
		}

		private double lastCenterPrice = double.MinValue;
		public void RefreshChildrenCollection()
		{
			// Without a price step, a best price or a positive height there is nothing to lay out.
			if (model == null || (model.PriceStep.Equals(0.0) || (model.BestAskPrice.Equals(0.0) && model.BestBidPrice.Equals(0))))
				return;

			if (height <= 0)
				return;

			while (Children.Count > 0 && !IsPriceVisible(GetQuoteViewAt(0).Price))
				Children.RemoveAt(0); // remove first elements as they are out of price

			while (Children.Count > 0 && !IsPriceVisible(GetQuoteViewAt(Children.Count - 1).Price))
				Children.RemoveAt(Children.Count - 1); // remove last elements as they are out of price

			lastCenterPrice = GetCenterPrice();

			// Trimming can empty the stack, so the center price seeds it again before it grows
			// upward and downward.
			if (Children.Count == 0)
				Children.Add(CreateEmptyQuoteView(lastCenterPrice));

			while (IsPriceVisible(GetQuoteViewAt(0).Price + model.PriceStep))
				Children.Insert(0, CreateEmptyQuoteView(GetQuoteViewAt(0).Price + model.PriceStep));


			while (IsPriceVisible(GetQuoteViewAt(Children.Count - 1).Price - model.PriceStep))
				Children.Add(CreateEmptyQuoteView(GetQuoteViewAt(Children.Count - 1).Price - model.PriceStep));

			RedrawViews();
		}

		public void Rebuild()
		{
			Children.Clear();
			RefreshChildrenCollection();

			FireQuoteLinesUpdated();
		}

		private void UpdateQuoteLines()
		{
			if (Children.Count == 0 || lastCenterPrice.Equals(double.MinValue))
			{
				RefreshChildrenCollection();
				return;
			}

			var centerPrice = GetCenterPrice();
			// Holds the price distance from the last center to the top row. With top 110, last
			// center 100 and PercentsForCentering 50, a new center of 106 rebuilds the rows and
			// 103 only redraws them.
			var singleStepPrice = GetQuoteViewAt(0).Price - lastCenterPrice;
			if (Math.Abs(lastCenterPrice - centerPrice) > singleStepPrice*settings.PercentsForCentering/100)
			{
				Rebuild();
				return;
			}

			RedrawViews();
		}

		public void SetHeight(double newHeight)
		{
			height = newHeight;

			if (model == null)
				return;

			RefreshChildrenCollection();
		}

		public delegate void QuoteLineUpdatedEventHandler();

		public event QuoteLineUpdatedEventHandler QuoteLinesUpdated;

		protected virtual void FireQuoteLinesUpdated()
		{
			var handler = QuoteLinesUpdated;
			if (handler != null)
				handler();
		}

		private QuoteLine ProduceFreeLine(double price)
		{
			return QuoteLine.ProduceFreeLine(price, model.PriceStep);
		}
	}
}
