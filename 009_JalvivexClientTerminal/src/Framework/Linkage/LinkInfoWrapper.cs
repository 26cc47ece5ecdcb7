/*
 * Exposes a LinkInfo value through settable properties. Each setter builds a new LinkInfo from the
 * changed part and the kept part, leaving the old value untouched. Implicit conversions move
 * between the wrapper and a plain LinkInfo in both directions.
 */
using System.Diagnostics;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
	[DebuggerDisplay("LinkInfoWrapper : {linkInfo}")]
	public class LinkInfoWrapper
	{
		/// <summary>
		/// Starts as LinkInfo.Empty so the getters return a value before any setter or conversion
		/// runs.
		/// </summary>
		LinkInfo linkInfo = LinkInfo.Empty;

		public string Ticker
		{
			get { return linkInfo.Ticker; }
			set { linkInfo = new LinkInfo(value, linkInfo.SegmentOrMarket); }
		}

		public SegmentOrMarket SegmentOrMarket
		{
			get { return linkInfo.SegmentOrMarket; }
			set { linkInfo = new LinkInfo(linkInfo.Ticker, value); }
		}

		public static implicit operator LinkInfo(LinkInfoWrapper wrapper)
		{
			return wrapper.linkInfo;
		}

		public static implicit operator LinkInfoWrapper(LinkInfo value)
		{
			return new LinkInfoWrapper
			{
				linkInfo = value,
			};
		}

		public override string ToString()
		{
			return string.Format("Wrapper [{0}]", linkInfo);
		}
	}
}
