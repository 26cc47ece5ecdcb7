/*
 * Checks that terminal settings backends survive being stored and copied. A link-manager backend
 * is written to a stream by XmlSettingsStorage and read back by ReadingStorage under the same
 * persist id, and its first link group must keep its ticker, its market and its validity. A small
 * backend whose child points back at its parent is then cloned, and the clone must rebuild that
 * cycle on the new objects rather than the original ones.
 */
using System.Collections.Generic;
using System.IO;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.Config.Enums;
using Xunit;

namespace Terminal.Tests.Framework.Settings
{
    public class RoundTripTests
    {
        /// <summary>
        /// The default layout links its windows to a group showing AAPL~US on the US market; after a restart the
        /// group's link is still valid, so the linked windows subscribe to its data again.
        /// </summary>
        [Fact]
        public void ALinkGroupKeepsItsMarketAcrossARestart()
        {
            var links = new LinkManagerSettingsBackend { PersistId = LinkManager.LinkManagerPersistId, LinkGroupsHasValue = true };
            links.LinkGroups[0].LinkInfo = new LinkInfo("AAPL~US", MajorMarkets.USMARKET.ToSegmentOrMarket());
            var stream = new MemoryStream();
            XmlSettingsStorage.DoSaveToStream(new Dictionary<string, ISettingsBackend> { { links.PersistId, links } }, stream);
            // Rewind to the start of what was just written, or the reader would begin at the end
            // of the stream and find nothing.
            stream.Position = 0;

            // The read dictionary is keyed by the same persist id the backend was saved under, and
            // the entry is cast back to the concrete backend type.
            var read = (LinkManagerSettingsBackend)ReadingStorage.Read(stream)[LinkManager.LinkManagerPersistId];

            LinkInfo link = read.LinkGroups[0].LinkInfo;
            Assert.Equal("AAPL~US", link.Ticker);
            Assert.Equal(MajorMarkets.USMARKET, (MajorMarkets)link.SegmentOrMarket);
            Assert.True(link.IsValid());
        }

        /// <summary>
        /// A minimal backend with two properties of its own type, enough to build a parent and
        /// child that refer to each other.
        /// </summary>
        private class NodeBackend : AbstractSettingsBackend
        {
            public NodeBackend Parent { get; set; }
            public NodeBackend Child { get; set; }
        }

        [Fact]
        public void ACloneOfABackendWhoseChildPointsBackKeepsThatLinkInTheClone()
        {
            var parent = new NodeBackend();
            parent.Child = new NodeBackend { Parent = parent };

            // The clone must copy Child into a new node and point that node's Parent at the clone,
            // not the original; NotSame and Same check both halves.
            var clone = (NodeBackend)parent.Clone();

            Assert.NotSame(parent, clone);
            Assert.Same(clone, clone.Child.Parent);
        }
    }
}
