/*
 * Carries the link before and after a change to LinkChanged handlers. It refuses null on either
 * side and lets handlers ask separately whether the ticker or the segment-or-market part moved.
 */
using System;
using NLog;

namespace Jalvivex.ClientTerminal.Framework.Linkage.Data
{
    public class LinkChangedEventArgs : EventArgs
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly LinkInfo oldLinkInfo;
        private readonly LinkInfo newLinkInfo;

        public LinkChangedEventArgs(LinkInfo oldLinkInfo, LinkInfo newLinkInfo)
        {
            this.oldLinkInfo = oldLinkInfo;
            this.newLinkInfo = newLinkInfo;

            if (oldLinkInfo == null)
            {
                throw new ArgumentNullException("oldLinkInfo");
            }

            if (newLinkInfo == null)
            {
                throw new ArgumentNullException("newLinkInfo");
            }

            // An event with no change is still constructed and delivered; equality by == only adds
            // a warning carrying the current stack trace.
            if (oldLinkInfo == newLinkInfo)
            {
                logger.Warn("LinkChanged shouldn't be triggered if nothing changed. (Link = {0})\r\n{1}", oldLinkInfo, Environment.StackTrace);
            }
        }

        public LinkInfo OldLinkInfo
        {
            get { return oldLinkInfo; }
        }

        public LinkInfo NewLinkInfo
        {
            get { return newLinkInfo; }
        }

        public bool TickerChanged
        {
            // C# string inequality is ordinal and case-sensitive, so tickers that differ only in
            // letter case count as a change.
            get { return oldLinkInfo.Ticker != newLinkInfo.Ticker; }
        }

        public bool SegmentMarketChanged
        {
            get { return oldLinkInfo.SegmentOrMarket != newLinkInfo.SegmentOrMarket; }
        }
    }
}
