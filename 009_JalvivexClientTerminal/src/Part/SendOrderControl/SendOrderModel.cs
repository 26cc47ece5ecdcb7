/*
 * Holds the state of an order entry form and keeps paired values consistent: quantity in shares
 * and in lots, a display quantity in both units, and each price in per-share and display form.
 * Writing either side of a pair runs a handler that rewrites the private fields of the other side
 * and raises change notifications for them. Prices convert through ToDisplayPrice and
 * FromDisplayPrice, which scale by the lot size only when ShowLotPrice is on. The Update guard
 * stops a share-to-display conversion from bouncing back into the opposite conversion.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public class SendOrderModel : AutoNotifyBaseClass, IOrderParametersInfo
	{
		private readonly ITradingModeIdentity tradingModeIdentity;
		private long defaultQty;
		private OrderType orderType = OrderType.Limit;
		private LinkInfo linkInfo = LinkInfo.Empty;
		private long qty;
		private decimal lotQty;
		private long displayQty;
		private decimal lotDisplayQty;
		private decimal sharePrice;
		private decimal shareStopPrice;
		private decimal displayPrice;
		private decimal displayStopPrice;
		private decimal sharePriceIncrement;
		private bool showLotPrice;
		private decimal lotSize;
		private decimal shareStopLossPrice;
		private decimal shareTakeProfitPrice;
		private decimal displayStopLossPrice;
		private decimal displayTakeProfitPrice;
		/// <summary>
		/// True while an Update action runs; nested Update calls are skipped so share and display
		/// prices do not keep re-converting each other.
		/// </summary>
		private bool updating;

		protected SendOrderModel(ITradingModeIdentity tradingModeIdentity, long defaultQty)
		{
			this.tradingModeIdentity = tradingModeIdentity;
			this.defaultQty = defaultQty;
		}

		/// <summary>
		/// The constructor is protected, so instances come from the proxy creator, which receives
		/// both constructor arguments.
		/// </summary>
		public static SendOrderModel Create(ITradingModeIdentity tradingModeIdentity, long defaultQty = 0)
		{
			return AutoNotifyPropertyChangedProxyCreator.Instance.Create<SendOrderModel>(tradingModeIdentity, defaultQty);
		}

		public virtual LinkInfo LinkInfo
		{
			get => linkInfo;
			set
			{
				linkInfo = value;
				// IsSegmentSpecified is computed from linkInfo and has no setter, so its change
				// must be raised here by hand.
				RaisePropertyChanged(() => IsSegmentSpecified);
			}
		}

		public bool IsSegmentSpecified => linkInfo.SegmentOrMarket != SegmentOrMarket.Empty;

		string IOrderParametersInfo.Ticker
		{
			get => linkInfo.Ticker;
			// Ticker and segment come only from LinkInfo; writing them through the interface
			// throws.
			set => throw new NotSupportedException();
		}

		Guid IOrderParametersInfo.SegmentId
		{
			get => linkInfo.GetSegmentId(tradingModeIdentity.TradingMode);
			set => throw new NotSupportedException();
		}

		public virtual decimal LotSize
		{
			get => lotSize;
			set
			{
				// An unchanged lot size returns early, skipping the quantity and price
				// recomputation.
				if (lotSize == value)
				{
					return;
				}

				lotSize = value;
				// A lot size of 100 gives an increment of 0.01 lots, and a lot size of 0 gives 1;
				// IntLotSize truncates, so 2.5 becomes 2.
				LotIncrement = lotSize != 0 ? 1m / lotSize : 1;
				IntLotSize = (int)lotSize;
				// Calls the handler directly because the Qty setter ignores an unchanged value;
				// this recomputes lot counts for the new size before display prices are
				// re-derived.
				HandleShareQtyChanged(Qty);
				RecalculatePrices();
			}
		}

		public virtual int IntLotSize { get; set; }

		public virtual decimal LotIncrement { get; set; }

		public virtual int PriceDecimals { get; set; }

		public virtual bool ShowLotPrice
		{
			get => showLotPrice;
			set
			{
				showLotPrice = value;
				RecalculatePrices();
			}
		}

		public virtual long Qty
		{
			get => qty;
			set
			{
				if (value != qty)
				{
					HandleShareQtyChanged(value);
				}
			}
		}

		public virtual decimal LotQty
		{
			get => lotQty;
			set
			{
				if (value != lotQty)
				{
					HandleLotQtyChanged(value);
				}
			}
		}

		public virtual long DisplayQty
		{
			get => displayQty;
			set
			{
				if (value != displayQty)
				{
					HandleDisplayShareQtyChanged(value);
				}
			}
		}

		public virtual decimal LotDisplayQty
		{
			get => lotDisplayQty;
			set
			{
				if (value != lotDisplayQty)
				{
					HandleDisplayQtyLotsChanged(value);
				}
			}
		}

		public decimal SharePrice
		{
			get => sharePrice;
			set
			{
				sharePrice = value;
				OnSharePriceChanged();
			}
		}

		public decimal ShareStopPrice
		{
			get => shareStopPrice;
			set
			{
				shareStopPrice = value;
				OnShareStopPriceChanged();
			}
		}

		public decimal ShareStopLossPrice
		{
			get => shareStopLossPrice;
			set
			{
				shareStopLossPrice = value;
				OnShareStopLossPriceChanged();
			}
		}

		public decimal ShareTakeProfitPrice
		{
			get => shareTakeProfitPrice;
			set
			{
				shareTakeProfitPrice = value;
				OnShareTakeProfitPriceChanged();
			}
		}

		public decimal SharePriceIncrement
		{
			get => sharePriceIncrement;
			set
			{
				sharePriceIncrement = value;
				OnSharePriceIncrementChanged();
			}
		}

		public virtual decimal DisplayPrice
		{
			get => displayPrice;
			set
			{
				displayPrice = value;
				// The SharePrice setter inside this action calls OnSharePriceChanged, which finds
				// the guard set and so does not write DisplayPrice back.
				Update(() => SharePrice = FromDisplayPrice(DisplayPrice));
			}
		}

		public virtual decimal DisplayStopPrice
		{
			get => displayStopPrice;
			set
			{
				displayStopPrice = value;
				Update(() => ShareStopPrice = FromDisplayPrice(DisplayStopPrice));
			}
		}

		public virtual decimal DisplayStopLossPrice
		{
			get => displayStopLossPrice;
			set
			{
				displayStopLossPrice = value;
				Update(() => ShareStopLossPrice = FromDisplayPrice(DisplayStopLossPrice));
			}
		}

		public virtual decimal DisplayTakeProfitPrice
		{
			get => displayTakeProfitPrice;
			set
			{
				displayTakeProfitPrice = value;
				Update(() => ShareTakeProfitPrice = FromDisplayPrice(DisplayTakeProfitPrice));
			}
		}

		public virtual bool SendTakeProfitOrder { get; set; }
		public virtual bool SendStopLossOrder { get; set; }

		public virtual decimal DisplayPriceIncrement { get; protected set; }
		public virtual Side Side { get; set; }
		public virtual string Destination { get; set; }
		public virtual string Account { get; set; }

		public virtual OrderType OrderType
		{
			get => orderType;
			set { orderType = value; }
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so reference-typed fields are shared between this
		/// model and the clone.
		/// </summary>
		public IOrderParametersInfo Clone()
		{
			return (IOrderParametersInfo)MemberwiseClone();
		}

		/// <summary>
		/// Qty is applied before DisplayQty because the display handler turns any value above the
		/// current quantity into 0; lot size, link and stop-loss or take-profit values are not
		/// copied.
		/// </summary>
		public void Apply(IOrderParametersInfo data)
		{
			Qty = data.Qty;
			DisplayQty = data.DisplayQty;
			OrderType = data.OrderType;
			Side = data.Side;
			SharePrice = data.SharePrice;
			ShareStopPrice = data.ShareStopPrice;
			Destination = data.Destination;
			Account = data.Account;
		}

		private void HandleShareQtyChanged(long newQty)
		{
			if (LotSize > 0)
			{
				// Rounds to log10(lot size) decimals: 250 shares at lot size 100 give 2.5 lots,
				// rounded to 2 places; a non-positive lot size leaves lotQty unchanged.
				lotQty = Math.Round(newQty / LotSize, (int)Math.Log10((double)lotSize));
			}

			// Any change to the share quantity resets the display quantity to the full amount.
			qty = newQty;
			displayQty = newQty;
			lotDisplayQty = lotQty;

			// The other views are raised by hand because only their private fields were written.
			RaisePropertyChanged(() => DisplayQty);
			RaisePropertyChanged(() => LotQty);
			RaisePropertyChanged(() => LotDisplayQty);
		}

		private void HandleLotQtyChanged(decimal newQty)
		{
			// A lot count whose share total would not fit in a long is ignored, and all quantities
			// stay as they were.
			if (newQty * LotSize > long.MaxValue)
			{
				return;
			}

			// Math.Log10 of a zero lot size is negative infinity, and converting that to int gives
			// an undefined value. A lot size of zero or less keeps the lot count unrounded.
			lotQty = LotSize > 0 ? Math.Round(newQty, (int)Math.Log10((double)lotSize)) : newQty;
			// Shares come from the unrounded lot count: 1.234 lots at lot size 10 store 1.2 lots
			// but 12 shares.
			qty = (long)Math.Round(newQty * LotSize);
			displayQty = qty;
			lotDisplayQty = lotQty;

			RaisePropertyChanged(() => LotDisplayQty);
			RaisePropertyChanged(() => Qty);
			RaisePropertyChanged(() => DisplayQty);
		}

		private void HandleDisplayQtyLotsChanged(decimal newQty)
		{
			if (newQty * LotSize > long.MaxValue)
			{
				return;
			}

			// A display size above the total lots becomes 0 instead of being clamped.
			if (newQty > lotQty)
			{
				newQty = 0;
			}

			lotDisplayQty = newQty;
			// Shares are truncated here, so 0.55 lots at lot size 10 give 5 display shares.
			displayQty = (long)(lotDisplayQty * LotSize);

			RaisePropertyChanged(() => Qty);
			RaisePropertyChanged(() => LotQty);
			RaisePropertyChanged(() => DisplayQty);
		}

		private void HandleDisplayShareQtyChanged(long newQty)
		{
			// As with lots, a display size above the total becomes 0.
			if (newQty > qty)
			{
				newQty = 0;
			}

			if (LotSize > 0)
			{
				// Whole lots only: 250 shares at lot size 100 give 2 display lots, while the total
				// lot count keeps decimals.
				lotDisplayQty = (long)(newQty / LotSize);
			}

			displayQty = newQty;

			RaisePropertyChanged(() => Qty);
			RaisePropertyChanged(() => LotQty);
			RaisePropertyChanged(() => LotDisplayQty);
		}

		/// <summary>
		/// Goes through the property setters, so the usual conversions and notifications apply.
		/// </summary>
		public void SetQty(long newQty, SizeUnits units)
		{
			switch (units)
			{
				case SizeUnits.Shares:
					Qty = newQty;
					break;

				case SizeUnits.Lots:
					LotQty = newQty;
					break;

				default:
					throw new NotImplementedException($"Unknown size units {units}");
			}
		}

		private void RecalculatePrices()
		{
			// Re-derives every display price and the display increment from the share values after
			// the lot size or ShowLotPrice changes.
			OnSharePriceChanged();
			OnShareStopPriceChanged();
			OnSharePriceIncrementChanged();
			OnShareStopLossPriceChanged();
			OnShareTakeProfitPriceChanged();
		}

		private void OnSharePriceChanged()
		{
			Update(() => DisplayPrice = ToDisplayPrice(SharePrice));
		}

		private void OnShareStopPriceChanged()
		{
			Update(() => DisplayStopPrice = ToDisplayPrice(ShareStopPrice));
		}

		private void OnShareStopLossPriceChanged()
		{
			Update(() => DisplayStopLossPrice = ToDisplayPrice(ShareStopLossPrice));
		}

		private void OnShareTakeProfitPriceChanged()
		{
			Update(() => DisplayTakeProfitPrice = ToDisplayPrice(ShareTakeProfitPrice));
		}

		private void OnSharePriceIncrementChanged()
		{
			Update(() => DisplayPriceIncrement = ToDisplayPrice(SharePriceIncrement));
		}

		private decimal ToDisplayPrice(decimal price)
		{
			// A lot size of 0 counts as 1, so FromDisplayPrice never divides by zero.
			var lotSize = LotSize == 0 ? 1 : LotSize;

			if (!ShowLotPrice)
			{
				return price;
			}

			// With ShowLotPrice on, a share price of 0.25 at lot size 100 shows as 25.
			return price * lotSize;
		}

		private decimal FromDisplayPrice(decimal displayPrice)
		{
			var lotSize = LotSize == 0 ? 1 : LotSize;

			if (!ShowLotPrice)
			{
				return displayPrice;
			}

			// The inverse of ToDisplayPrice: 25 at lot size 100 becomes 0.25 per share.
			return displayPrice / lotSize;
		}

		public void Reset()
		{
			// Qty runs first, so its lot counts use the old lot size; setting LotSize to 0
			// afterwards leaves them, since lots are only recomputed for a positive size.
			Qty = defaultQty;
			LotSize = 0;
			SharePriceIncrement = 0;
			PriceDecimals = 0;
			SharePrice = 0;
			ShareStopPrice = 0;
		}

		public void UpdateFromLevel1Quote(Level1Quote level1Quote)
		{
			// The lot size is set first so that the price conversions below already use it.
			LotSize = (decimal)level1Quote.LotSize;
			SharePriceIncrement = (decimal)level1Quote.PriceIncrement;
			PriceDecimals = level1Quote.GetDecimals();

			// Without an ask price, only the lot size, increment and decimals are updated.
			if (level1Quote.Quote?.Ask == null)
			{
				return;
			}

			// Only prices still at zero are seeded from the ask, so prices already entered are
			// kept.
			if (SharePrice == 0)
			{
				SharePrice = (decimal)level1Quote.Quote.Ask.Price;
			}

			if (ShareStopPrice == 0)
			{
				ShareStopPrice = (decimal)level1Quote.Quote.Ask.Price;
			}
		}

		private void Update(Action update)
		{
			// A nested call returns without running its action; the finally clears the flag even
			// when the action throws.
			if (updating)
			{
				return;
			}

			updating = true;

			try
			{
				update();
			}
			finally
			{
				updating = false;
			}
		}
	}
}
