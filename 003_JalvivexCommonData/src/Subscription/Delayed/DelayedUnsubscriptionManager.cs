/*
 * Delays unsubscribing feeds. When a registered feed loses its last subscriber, a record is
 * queued, and a background thread unsubscribes the feed after the feed's own delay unless a new
 * subscriber arrives first. The list of pending records is shared by the event handlers and the
 * worker thread and is guarded by one lock. Only feeds passed to RegisterFeed have their events
 * reach the manager.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Jalvivex.Common.Data.Subscription.Delayed
{
  public class DelayedUnsubscriptionManager : IDelayedUnsubscriptionManager
  {
    private readonly object subscriptionSync = new object();
    private readonly List<DelayedUnsubscriptionFeedRecord> feedsToUnsubscribe = new List<DelayedUnsubscriptionFeedRecord>();
    private readonly Thread workerThread;
    private volatile bool stop = false;


    public DelayedUnsubscriptionManager()
    {
      // The worker is a background thread, so it does not keep the process alive; it starts at
      // construction.
      workerThread = new Thread(Run)
      {
        Name = "DelayedUnsubscriptionManager worker",
        IsBackground = true,
        Priority = ThreadPriority.Lowest
      };
      workerThread.Start();
    }

    public void Stop()
    {
      stop = true;
      // Stop blocks until the worker wakes from its current sleep and sees the flag.
      workerThread.Join();
    }

    private void Run()
    {
      while (true)
      {
        // Due records are checked about once per second, so an unsubscription can run up to a
        // second after its delay ends.
        Thread.Sleep(1000);
        if (stop)
          break;
        var now = DateTime.Now;
        lock (subscriptionSync)
        {
          // The index advances only when nothing was removed, so RemoveAt does not make the loop
          // skip the next record.
          for (int i = 0; i < feedsToUnsubscribe.Count; )
          {
            var feed = feedsToUnsubscribe[i];
            if (feed.IsDue(now))
            {
              // The feed's unsubscribe runs while the lock is held.
              feed.Unsubscribe();
              feedsToUnsubscribe.RemoveAt(i);
            }
            else
              ++i;
          }
        }
      }
    }

    public void RegisterFeed(IDelayedSubscriptionFeed feed)
    {
      feed.GotSubscribers += OnFeedGotSubscribers;
      feed.NoMoreSubscribers += OnFeedNoMoreSubscribers;
    }

    private void OnFeedNoMoreSubscribers(object sender, EventArgs e)
    {
      if (sender == null)
        throw new ArgumentNullException(
          nameof(sender));
      var feed = sender as IDelayedSubscriptionFeed;
      if (feed == null)
        throw new InvalidOperationException(
          "DelayedUnsubscriptionManager works only with IDelayedSubscriptionFeed but got " +
          sender.GetType().Name + " in its OnFeedNoMoreSubscribers handler.");
      lock (subscriptionSync)
      {
        // The delay is read from the feed at the moment it loses subscribers and is timed from
        // DateTime.Now.
        feedsToUnsubscribe.Add(new DelayedUnsubscriptionFeedRecord(feed, DateTime.Now, feed.UnsubscriptionDelay));
      }
    }

    private void OnFeedGotSubscribers(object sender, EventArgs e)
    {
      if (sender == null)
        throw new ArgumentNullException(
          nameof(sender));
      var feed = sender as IDelayedSubscriptionFeed;
      if (feed == null)
        throw new InvalidOperationException(
          "DelayedUnsubscriptionManager works only with IDelayedSubscriptionFeed but got " + sender.GetType().Name +
          " in its OnFeedGotSubscribers handler.");
      lock (subscriptionSync)
      {
        for (int i = 0; i < feedsToUnsubscribe.Count; i++)
        {
          // Matching is by reference to the feed, and only the first matching record is removed.
          if (ReferenceEquals(feedsToUnsubscribe[i].Feed, feed))
          {
            feedsToUnsubscribe.RemoveAt(i);
            break;
          }
        }
      }
    }
  }
}
