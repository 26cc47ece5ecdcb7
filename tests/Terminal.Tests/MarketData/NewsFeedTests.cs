using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jalvivex.ClientApi.Data.Listeners;
using Jalvivex.ClientTerminal.Part.TwitterControl;
using Jalvivex.Common.Transport.Tcp.Messages;
using Xunit;

namespace Terminal.Tests.MarketData
{
    public class NewsFeedTests
    {
        private class Feed : TwitterControlViewModel
        {
            private Feed() : base(null, null, null)
            {
            }
        }

        /// <summary>
        /// A tweet that comes without an avatar (the field absent, as the stand-in data server sends it) is shown.
        /// </summary>
        [Fact]
        public void ATweetWithoutAnAvatarReachesTheFeed()
        {
            // taken unconstructed (its constructor starts a background dispatcher thread), its UI calls made inline
            var feed = (Feed)RuntimeHelpers.GetUninitializedObject(typeof(Feed));
            var rows = new ObservableCollection<TweetRow>();
            typeof(TwitterControlViewModel).GetField("tweetRows", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(feed, rows);
            typeof(TwitterControlViewModel).GetField("uiResolver", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(feed, feed);

            ((ITweetListener)feed).HandleTweetAdded(new TweetAdded { Id = "AAPL-0", Symbols = new[] { "AAPL" }, Text = "news", UserName = "Market wire", UserLogin = "wire" });

            Assert.Equal("news", Assert.Single(rows).Text);
            Assert.Null(rows[0].UserAvatar);
        }
    }
}
