/*
 * Value type for one price row of the ladder: price, size and quote type, with member-wise
 * equality and hashing over all three.
 */
namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control.Engine
{
	public struct QuoteLine
	{
		/// <summary>
		/// Chaining to this() zero-fills the auto-property backing fields before they are assigned,
		/// as a struct requires.
		/// </summary>
		public QuoteLine(decimal price, long size, QuoteType type) : this()
		{
			Type = type;
			Size = size;
			Price = price;
		}

		public decimal Price { get; private set; }
		public QuoteType Type { get; set; }
		public long Size { get; set; }

		public override string ToString()
		{
			return string.Format("Price: {0}, Type: {1}, Size: {2}", Price, Type, Size);
		}

		public bool Equals(QuoteLine other)
		{
			return Price == other.Price && Type == other.Type && Size == other.Size;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			return obj is QuoteLine && Equals((QuoteLine) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = Price.GetHashCode();
				hashCode = (hashCode*397) ^ (int) Type;
				hashCode = (hashCode*397) ^ Size.GetHashCode();
				return hashCode;
			}
		}
	}
}
