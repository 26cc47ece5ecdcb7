/*
 * Draws one price row of the ladder as a DrawingVisual. The row's own content is its background;
 * child visuals are stacked above it as an optional grid line, then the volume bar, the
 * unrealized-area band and the text. Updating has two phases. RequestRedraw compares the incoming
 * model with the one last drawn and sets per-layer dirty flags. UpdateAndRedraw, called once per
 * rendered frame by the owning pile, repaints only the dirty layers and then adopts the new model.
 * All geometry is fixed from the settings at construction, so a layout change needs new instances.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Jalvivex.ClientTerminal.Part.DynamicLevel2Control.Engine;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
	public class QuoteLineView : DrawingVisual
	{
		private readonly DrawingVisual volumeLayer = new DrawingVisual();
		private readonly DrawingVisual unrealizedAreaLayer = new DrawingVisual();
		private readonly DrawingVisual textLayer = new DrawingVisual();

		private QuoteLine drawnModel;
		private readonly DynamicLevel2ViewSettings settings;
		private readonly double vMaxTextWidth;

		private readonly Point buyOrderOrigin;
		private readonly Point sellOrderOrigin;

		private Rect volumeBarTemplate;
		private readonly Rect backgroundRectangle;
		private readonly Rect unrealizedAreaRectangle;

		private Brush previousBrush;
		private bool previousUnderMouse;
		private bool previousUnderDropPoint;
		private Typeface font;

		private QuoteLine newModel;

		/// <summary>
		/// Collects forced price-text requests until the text is actually drawn, so a later
		/// non-forced request before the next frame cannot drop one.
		/// </summary>
		private bool forceRedrawText;

		private bool needRedrawBackground;
		private bool needRedrawText;
		private bool needRedrawVolume;
		private bool needRedrawUnrealized;

		/// <summary>
		/// Set by the owner before RequestRedraw. It is compared with the state at the last
		/// background paint to decide whether the background needs a repaint.
		/// </summary>
		public bool UnderMouse { get; set; }
		public bool UnderDropPoint { get; set; }

		public QuoteLineView(QuoteLine model, DynamicLevel2ViewSettings settings)
		{
			drawnModel = model.Clone();
			this.settings = settings;

			// Grid2Step is tested first, so a price on both grids gets the second pen. With steps
			// 10 and 5, price 20 gets HGridLine2Pen, 15 gets HGridLine1Pen and 17 gets none. The
			// line is added before the other layers so it lies beneath them.
			if (settings.ShowPriceGrid)
			{
				if (drawnModel.Price % settings.Grid2Step <= 0)
				{
					Children.Add(CreateGridLine(settings.HGridLine2Pen));
				}
				else if (drawnModel.Price % settings.Grid1Step <= 0)
				{
					Children.Add(CreateGridLine(settings.HGridLine1Pen));
				}
			}
			Children.Add(volumeLayer);
			Children.Add(unrealizedAreaLayer);
			Children.Add(textLayer);

			var topOffset = settings.TextTopOffset;
			buyOrderOrigin = new Point(settings.TextMarginX, topOffset);
			sellOrderOrigin = new Point(settings.ControlWidth - settings.QuoteSellOrderWidth, topOffset);
			backgroundRectangle = new Rect(0, 0, settings.ControlWidth, settings.QuoteHeight);
			unrealizedAreaRectangle = new Rect(settings.UnrealizedAreaFromX, 0, settings.UnrealizedAreaToX - settings.UnrealizedAreaFromX, settings.QuoteHeight);
			volumeBarTemplate = new Rect(0, settings.VolumeBarMarginY, 0, settings.QuoteHeight - settings.VolumeBarMarginY * 2);
			font = settings.BasicFont;

			UnderMouse = false;
		}

		/// <summary>
		/// Centers the line near the row's vertical middle with its edges on whole pixels.
		/// Thickness 1 with QuoteHeight 20 gives y 10.5, covering 10 to 11; thickness 2 gives y 10,
		/// covering 9 to 11.
		/// </summary>
		private DrawingVisual CreateGridLine(Pen pen)
		{
			var correction = pen.Thickness / 2;
			correction += Math.Floor(settings.QuoteHeight / 2) - Math.Floor(correction);

			var gridLine = new DrawingVisual();

			using (var drawingContext = gridLine.RenderOpen ())
			{
				drawingContext.DrawLine(pen, new Point(0, correction), new Point(settings.ControlWidth, correction));
			}

			return gridLine;
		}

		public double Price
		{
			get { return drawnModel.Price; }
		}

		public QuoteLine Model
		{
			get { return drawnModel; }
		}

		/// <summary>
		/// Flags are recomputed against the last drawn model on every call, so only the latest
		/// request before a frame counts, apart from forceRedrawText.
		/// </summary>
		public void RequestRedraw(QuoteLine newModel, bool forceRedrawPrice)
		{
			this.newModel = newModel.Clone();

			forceRedrawText |= forceRedrawPrice;

			// Если флаг не установлен, то проверяем необходимость перерисовки
			needRedrawText = forceRedrawText;
			needRedrawVolume = false;

			var needRepaintPosition = previousUnderMouse != UnderMouse;
			var needRepaintHasUnfilled = drawnModel.HasUnfilledOrders != newModel.HasUnfilledOrders;
			var needRepaintUnderDrop = previousUnderDropPoint != UnderDropPoint;
			var needRepaintMarked = drawnModel.IsMarkedPriceLevel != newModel.IsMarkedPriceLevel;

			// As long as no background has been painted, every request redraws the text.
			if (previousBrush == null)
				needRedrawText = true;

			if (drawnModel.Volume != newModel.Volume)
			{
				needRedrawVolume = true;
				needRedrawText = true;
			}

			// Own unfilled orders switch the font, so the text and the volume are both redrawn
			// with the new font.
			if (needRepaintHasUnfilled)
			{
				font = newModel.HasUnfilledOrders ? settings.OrderFont : settings.BasicFont;

				needRedrawText = true;
				needRedrawVolume = true;
			}

			needRedrawBackground = needRepaintPosition || needRepaintHasUnfilled || needRepaintUnderDrop || needRepaintMarked;
			// The brush is only looked up when the type changes, and a repaint is needed only if
			// it differs from the brush last painted.
			if (drawnModel.Type != newModel.Type)
			{
				var brush = ChooseBackgroundBrush(newModel.Type);
				needRedrawBackground = needRedrawBackground || !Equals(previousBrush, brush);
			}

			needRedrawText =
				needRedrawText ||
				  needRepaintMarked ||
				  drawnModel.UnrealizedValue != newModel.UnrealizedValue ||
				  drawnModel.BuyOrderSize != newModel.BuyOrderSize ||
				  drawnModel.SellOrderSize != newModel.SellOrderSize
				;

			needRedrawUnrealized =
				(drawnModel.IsUnrealizedArea != newModel.IsUnrealizedArea);
		}

		private bool IsDirty
		{
			get { return needRedrawBackground || needRedrawText || needRedrawVolume || needRedrawUnrealized; }
		}

		/// <summary>
		/// Each block clears its own flag, so one request is painted exactly once.
		/// </summary>
		public void UpdateAndRedraw()
		{
			if (!IsDirty)
				return;

			if (needRedrawBackground)
			{
				var brush = ChooseBackgroundBrush(newModel.Type);
				// A background repaint also records the hover, drop and brush state that
				// RequestRedraw compares against next time.
				RenderBackgroundLayer(brush, newModel);

				previousUnderMouse = UnderMouse;
				previousUnderDropPoint = UnderDropPoint;
				previousBrush = brush;

				needRedrawBackground = false;
			}

			if (needRedrawUnrealized)
			{
				RenderUnrealizedArea(newModel.IsUnrealizedArea);
				needRedrawUnrealized = false;
			}

			if (needRedrawVolume)
			{
				RenderVolumeLayer(newModel.Volume);
				needRedrawVolume = false;
			}
			if (needRedrawText)
			{
				RenderText(newModel);
				needRedrawText = false;
				forceRedrawText = false;
			}

			drawnModel = newModel;
			newModel = null;
		}

		/// <summary>
		/// Draws into this visual's own content, which renders beneath every child layer. On top of
		/// the base brush come the own-order tint, the hover tint, the marked-level line along the
		/// bottom edge and the drop border, in that order.
		/// </summary>
		private void RenderBackgroundLayer(Brush backgroundBrush, QuoteLine model)
		{
			using (var drawingContext = RenderOpen())
			{
				drawingContext.DrawRectangle(backgroundBrush, null, backgroundRectangle);

				if (model.HasUnfilledOrders)
					drawingContext.DrawRectangle(settings.OwnOrderQuoteBrush, null, backgroundRectangle);

				if (UnderMouse)
					drawingContext.DrawRectangle(settings.HighlightedQuoteBrush, null, backgroundRectangle);

				if (model.IsMarkedPriceLevel)
					drawingContext.DrawLine(settings.MarkedPriceLevelLinePen, new Point(0, settings.QuoteHeight), new Point(settings.ControlWidth, settings.QuoteHeight));

				if (UnderDropPoint)
					drawingContext.DrawRectangle(null, settings.UnderDropHighlightingBorderPen, backgroundRectangle);
			}
		}

		private void RenderUnrealizedArea(bool isUnrealizedArea)
		{
			if (isUnrealizedArea)
				using (var drawingContext = unrealizedAreaLayer.RenderOpen())
				{
					drawingContext.DrawRectangle(settings.UnrealizedFill, null, unrealizedAreaRectangle);
				}
			else
				Clear(unrealizedAreaLayer);
		}

		private void RenderVolumeLayer(long newVolume)
		{
			if (newVolume > 0)
			{
				// The bar grows in proportion up to the threshold and is full width above it. With
				// part width 100 and threshold 1000, volume 250 gives 25 and volume 5000 gives
				// 100. Zero or negative volume clears the layer.
				volumeBarTemplate.Width = newVolume > settings.MinVolumeSizeToFillAllTheSpace
					? settings.QuoteVolumePartWidth
					: Math.Round(settings.QuoteVolumePartWidth * newVolume / settings.MinVolumeSizeToFillAllTheSpace);

				using (var drawingContext = volumeLayer.RenderOpen())
				{
					drawingContext.DrawRectangle(settings.VolumeBarFill, null, volumeBarTemplate);

					FormattedText volumeString;
					Point textPoint;
					settings.GetVolumeFormattedText(newVolume, out volumeString, out textPoint);

					drawingContext.DrawText(volumeString, textPoint);
				}
			}
			else
				Clear(volumeLayer);
		}

		private void RenderText(QuoteLine model)
		{
			using (var drawingContext = textLayer.RenderOpen())
			{
				FormattedText priceString;
				Point pricePoint;

				if (model.HasUnfilledOrders)
				{
					// Only one order size is shown: the buy size, or the sell size when the buy
					// size is zero.
					var value = model.BuyOrderSize;
					if (value == 0)
						value = model.SellOrderSize;

					FormattedText qtyString;
					Point qtyPoint;
					settings.GetOrderSizeFormattedText(value, out qtyString, out qtyPoint);
					drawingContext.DrawText(qtyString, qtyPoint);
				}

				if (model.UnrealizedValue.HasValue)
				{
					FormattedText unrealizedString;
					Point unrealizedPoint;
					settings.GetUnrealizedFormattedText(model.UnrealizedValue.Value, out unrealizedString, out unrealizedPoint);
					drawingContext.DrawText(unrealizedString, unrealizedPoint);
				}

				settings.GetPriceFormattedText(model.Price, out priceString, out pricePoint);
				// Empty levels without own orders get the free/spread text brush; marked levels
				// are drawn bold.
				if (priceString != null && model.Volume == 0 && !model.HasUnfilledOrders)
					priceString.SetForegroundBrush(settings.FreeAndSpreadPriceTextBrush);
				if(priceString != null  && model.IsMarkedPriceLevel)
					priceString.SetFontWeight(FontWeights.Bold);

				drawingContext.DrawText(priceString, pricePoint);
			}
		}

		/// <summary>
		/// Opening and closing a drawing context without drawing anything leaves the visual empty.
		/// </summary>
		private static void Clear(DrawingVisual drawingVisual)
		{
			using (drawingVisual.RenderOpen())
			{
			}
		}
		/// <summary>
		/// An unknown type yields null, which paints no fill.
		/// </summary>
		private Brush ChooseBackgroundBrush(QuoteType type)
		{
			switch (type)
			{
				case QuoteType.Ask:
					return settings.AskQuoteBrush;
				case QuoteType.Bid:
					return settings.BidQuoteBrush;
				case QuoteType.BestAsk:
					return settings.BestAskQuoteBrush;
				case QuoteType.BestBid:
					return settings.BestBidQuoteBrush;
				case QuoteType.Spread:
					return settings.SpreadBackgroundBrush;
				case QuoteType.Free:
					return settings.FreeLevelBackgroundBrush;
				default:
					return null;
			}
		}
	}
}
