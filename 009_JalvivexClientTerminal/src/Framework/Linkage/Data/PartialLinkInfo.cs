/*
 * Holds an optional ticker and an optional segment or market as an immutable pair compared by
 * value, so two instances match when both parts match, absent parts included. GetMergedInfo fills
 * absent parts from an older instance, and IsEmpty compares against the shared Empty instance,
 * whose parts are both null.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Linkage.Data {
	[System.Diagnostics.DebuggerDisplay("LinkInfo : {ticker} {segmentOrMarket}")]
	public class PartialLinkInfo : IEquatable<PartialLinkInfo> {
		private readonly string ticker;
		private readonly SegmentOrMarket? segmentOrMarket;

		public static readonly PartialLinkInfo Empty = new PartialLinkInfo(null, null);

		public PartialLinkInfo(string ticker = null, SegmentOrMarket? segmentOrMarket = null) {
			this.ticker = ticker;
			this.segmentOrMarket = segmentOrMarket;
		}

		/// <summary>
		/// A null ticker is stored as an empty string, which counts as present, so the result never
		/// equals Empty and GetMergedInfo keeps the empty ticker over an older one.
		/// </summary>
		public PartialLinkInfo(string ticker = null) {
			this.ticker = ticker ?? string.Empty;
		}

		public PartialLinkInfo(SegmentOrMarket segmentOrMarket) {
			this.segmentOrMarket = segmentOrMarket;
		}

		/// <summary>
		/// A segment id that converts to a major market is stored as that market, and any other id
		/// is stored as the segment itself.
		/// </summary>
		public static PartialLinkInfo CreateFromSegment(Guid segmentId) {
			Config.Enums.MajorMarkets majorMarket = default(Config.Enums.MajorMarkets);
			if (segmentId.TryConvertToMajorMarket(out majorMarket))
				return new PartialLinkInfo(majorMarket.ToSegmentOrMarket());
			else
				return new PartialLinkInfo(segmentId.ToSegmentOrMarket());
		}

		public SegmentOrMarket? SegmentOrMarket {
			get {
				return segmentOrMarket;
			}
		}

		bool IEquatable<PartialLinkInfo>.Equals(PartialLinkInfo other) =>
			Equals (other);

		public string Ticker {
			get {
				return ticker;
			}
		}

		public bool Equals(PartialLinkInfo other) {
			if (ReferenceEquals(other, null))
				return false;
			if (ReferenceEquals (this, other))
				return true;
			return EqualsInner (other);
		}

		public override bool Equals(object obj) {
			if (ReferenceEquals(obj, null))
				return false;
			if (ReferenceEquals (this, obj))
				return true;

			var other = obj as PartialLinkInfo;
			if (other == null) {
				return false;
			}
			return EqualsInner (other);
		}

		/// <summary>
		/// Tickers compare by string value and segments through Nullable.Equals, so null matches
		/// only null on each side.
		/// </summary>
		protected bool EqualsInner(PartialLinkInfo other) {
			if ((object)other == null) {
				return false;
			}

			if (this.ticker != other.ticker)
				return false;
			if (!Nullable.Equals(this.segmentOrMarket, other.segmentOrMarket)) {
				return false;
			}
			return true;
		}

		public override int GetHashCode() {
			unchecked {
				// Absent parts hash as 0, which matches EqualsInner treating two absent parts as
				// equal.
				return ((this.ticker != null ? this.ticker.GetHashCode() : 0) * 397)
				       ^ (this.segmentOrMarket.HasValue ? this.segmentOrMarket.Value.GetHashCode() : 0);
			}
		}

		public static bool operator ==(PartialLinkInfo left, PartialLinkInfo right) =>
			Equals(left, right);

		public static bool operator !=(PartialLinkInfo left, PartialLinkInfo right) =>
			!Equals(left, right);

		public bool IsEmpty => this == PartialLinkInfo.Empty;

		/// <summary>
		/// Each part of this instance wins when present. Example: (null, segment A) merged with old
		/// ("ABC", segment B) gives ("ABC", segment A).
		/// </summary>
		public PartialLinkInfo GetMergedInfo(PartialLinkInfo oldLinkInfo) {
			if (oldLinkInfo == null)
				return this;

			return new PartialLinkInfo(this.Ticker ?? oldLinkInfo.Ticker, this.SegmentOrMarket != null? this.SegmentOrMarket : oldLinkInfo.SegmentOrMarket);
		}

		public override string ToString() =>
			"{" + (ticker ?? "(n/a)") + "," + (segmentOrMarket?.ToString() ?? "(n/a)") + "}";
	}
}
