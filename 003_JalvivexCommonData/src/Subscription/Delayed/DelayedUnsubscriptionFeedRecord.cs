/*
 * Records a feed that is waiting for delayed unsubscription, with when the wait began and how long
 * it lasts, and performs the unsubscribe when asked.
 */
using System;

namespace Jalvivex.Common.Data.Subscription.Delayed
{
  public struct DelayedUnsubscriptionFeedRecord
  {
    private readonly IDelayedSubscriptionFeed feed;
    private readonly DateTime delayStart;
    private readonly TimeSpan delaySpan;

    public DelayedUnsubscriptionFeedRecord(IDelayedSubscriptionFeed feed, DateTime delayStart, TimeSpan delaySpan)
    {
      this.feed = feed;
      this.delayStart = delayStart;
      this.delaySpan = delaySpan;
    }

    public IDelayedSubscriptionFeed Feed => feed;

    public DateTime DelayStart => delayStart;

    public TimeSpan DelaySpan => delaySpan;

    public bool IsDue(DateTime now)
    {
      // Due once the elapsed time reaches the delay: started at 10:00:00 with 30 s, it is due from
      // 10:00:30.
      return now - delayStart >= delaySpan;
    }

    public void Unsubscribe()
    {
      feed.DelayedUnsubscribe();
    }
  }
}
