using System;
using Jalvivex.ClientTerminal.Part.Level2Control;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
	/// <summary>
	/// One price level of the ladder model: the market's quote on it and the trader's own orders
	/// and unrealized value drawn over it. Lines are reused across snapshots, so Clear drops only
	/// the market part.
	/// </summary>
	public class QuoteLine
	{
		public QuoteLine(double price)
		{
			Price = price;
		}

		public double Price { get; private set; }
		public QuoteType Type { get; set; }
		public Level2LevelType SemanticType { get; set; }
		public long Volume { get; set; }
		public string FeedId { get; set; }
		public DateTime Time { get; set; }

		public long BuyOrderSize { get; set; }
		public long SellOrderSize { get; set; }
		public bool HasDragableOrders { get; set; }
		public bool HasUnfilledOrders => BuyOrderSize != 0 || SellOrderSize != 0;

		public double? UnrealizedValue { get; set; }
		public bool IsUnrealizedArea { get; set; }

		/// <summary>
		/// Whole-number prices get the marked-level line.
		/// </summary>
		public bool IsMarkedPriceLevel { get; private set; }

		public bool IsBestLevel => Type == QuoteType.BestAsk || Type == QuoteType.BestBid;

		public static QuoteLine ProduceFreeLine(double price, double priceStep)
		{
			return new QuoteLine(price)
			{
				Type = QuoteType.Free,
				IsMarkedPriceLevel = Math.Abs(price - Math.Round(price)) < priceStep / 2
			};
		}

		public void Clear()
		{
			Type = QuoteType.Free;
			SemanticType = default(Level2LevelType);
			Volume = 0;
			FeedId = null;
			Time = default(DateTime);
			UnrealizedValue = null;
		}

		public QuoteLine Clone()
		{
			return (QuoteLine) MemberwiseClone();
		}
	}
}
