/*
 * Keeps the most recent tweets for each ticker, up to a fixed count, plus an index by tweet id
 * that is used to reject duplicates and to delete tweets. A tweet with several symbols is stored
 * in each of their lists. All access goes through one lock.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.Common.Data.Twitter
{
  public class RecentTweetsStorage
  {
    private readonly int recentCount;
    private readonly object sync = new object();
    private readonly IDictionary<string, List<TweetAdded>> tickerToTweets = new Dictionary<string, List<TweetAdded>>();
    private readonly IDictionary<string, TweetAdded> idToTweet = new Dictionary<string, TweetAdded>();

    public RecentTweetsStorage(int recentCount)
    {
      if (recentCount < 1) 
        throw new ArgumentOutOfRangeException(nameof(recentCount), "recentCount must be greater than 0. Current value: " + recentCount);
      this.recentCount = recentCount;
    }

    /// <returns>true if tweet has been added successfully</returns>
    public bool AddTweet(TweetAdded tweet)
    {
      lock (sync)
      {
        // A repeated id is rejected, and every list stays as it was.
        if (idToTweet.ContainsKey(tweet.Id))
          return false;

        idToTweet.Add(tweet.Id, tweet);

        foreach (var ticker in tweet.Symbols)
        {
          if (tickerToTweets.TryGetValue(ticker, out var tweets))
          {
            // Lists are kept in arrival order, so the oldest tweet is dropped: with recentCount 3
            // and tweets A, B, C, adding D leaves B, C, D.
            if (tweets.Count == recentCount)
              tweets.RemoveAt(0);
            tweets.Add(tweet);
          }
          else
          {
            tickerToTweets.Add(ticker, new List<TweetAdded>(recentCount) { tweet });
          }
        }

        return true;
      }
    }

    public void DeleteTweet(string id)
    {
      lock (sync)
      {
        if (idToTweet.TryGetValue(id, out var tweet))
        {
          foreach (var ticker in tweet.Symbols)
            tickerToTweets[ticker].Remove(tweet);
          idToTweet.Remove(id);
        }
      }
    }

    public TweetAdded[] GetRecentTweets(string ticker)
    {
      lock (sync)
      {
        if (tickerToTweets.TryGetValue(ticker, out var tweets))
        {
          // Returns a copy, oldest first, so callers cannot change the stored list; an unknown
          // ticker gives an empty array.
          TweetAdded[] tweetsArray = new TweetAdded[tweets.Count];
          tweets.CopyTo(tweetsArray);
          return tweetsArray;
        }
        return new TweetAdded[0];
      }
    }
  }
}
