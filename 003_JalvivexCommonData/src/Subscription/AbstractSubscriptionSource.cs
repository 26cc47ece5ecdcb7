/*
 * Keeps a multicast message handler that can be added to and removed from without a lock, and lets
 * subclasses publish messages to it. Each change retries a compare-and-swap until no other thread
 * has replaced the delegate in between.
 */
using System.Threading;
using Jalvivex.Common.Utils;

namespace Jalvivex.Common.Data.Subscription
{
  public abstract class AbstractSubscriptionSource<TMessage> : ISubscriptionSource<TMessage>
  {
    private MessageHandler<TMessage> handler;

    public bool AddHandler(MessageHandler<TMessage> newHandler)
    {
      MessageHandler<TMessage> handlerWas;
      var latestHandler = handler;
      do
      {
        handlerWas = latestHandler;
        var updatedHandler = handlerWas + newHandler;
        latestHandler = Interlocked.CompareExchange(ref handler, updatedHandler, handlerWas);
      }
      while (latestHandler != handlerWas);

      // latestHandler equals the value that was replaced, so true means the delegate was empty
      // before this add.
      return latestHandler == null;
    }

    public bool RemoveHandler(MessageHandler<TMessage> newHandler)
    {
      MessageHandler<TMessage> handlerWas;
      var latestHandler = handler;
      MessageHandler<TMessage> updatedHandler;
      do
      {
        handlerWas = latestHandler;
        updatedHandler = handlerWas - newHandler;
        latestHandler = Interlocked.CompareExchange(ref handler, updatedHandler, handlerWas);
      }
      while (latestHandler != handlerWas);

      // True when this removal left no handlers.
      return updatedHandler == null;
    }

    protected bool HasHandlers => handler != null;

    protected void Handle(TMessage message)
    {
      // The null-conditional call reads the field once, so handlers in that snapshot still run
      // even if one is removed concurrently.
      handler?.Invoke(message);
    }
  }
}
