/*
 * Maps keys to lists of data handlers and sends each piece of data to the handlers registered
 * under its key. One lock guards the map and its lists. Dispatch copies the list under the lock
 * and calls the handlers outside it, so handlers that add or remove themselves do not change the
 * running loop.
 */
using System.Collections.Generic;

namespace Jalvivex.Common.Data.Subscription.InterfaceBased
{
  public class DataSubscriptionManager<TKey, TData>
  {
    private readonly object handlerHashSync = new object();
    private readonly Dictionary<TKey, List<IDataHandler<TData>>> handlerHash = new Dictionary<TKey, List<IDataHandler<TData>>>();

    public void AddDataHandler(TKey key, IDataHandler<TData> handler)
    {
      lock (handlerHashSync)
      {
        List<IDataHandler<TData>> handlers;
        if (!handlerHash.TryGetValue(key, out handlers))
        {
          handlers = new List<IDataHandler<TData>>();
          handlerHash.Add(key, handlers);
        }

        // The same handler can be added twice, and it then receives each piece of data twice.
        handlers.Add(handler);
      }
    }

    public bool RemoveDataHandler(TKey key, IDataHandler<TData> handler)
    {
      bool noSub;
      return RemoveDataHandler(key, handler, out noSub);
    }

    public bool RemoveDataHandler(TKey key, IDataHandler<TData> handler, out bool noSubscribersLeft)
    {
      noSubscribersLeft = false;
      lock (handlerHashSync)
      {
        List<IDataHandler<TData>> handlers;
        if (!handlerHash.TryGetValue(key, out handlers))
          return false;
        // If a handler was added more than once, only one occurrence is removed.
        var removed = handlers.Remove(handler);
        // The empty list stays in the map.
        noSubscribersLeft = handlers.Count == 0;
        return removed;
      }
    }

    public void HandleData(TKey key, TData data)
    {
      IDataHandler<TData>[] handlersArray;
      lock (handlerHashSync)
      {
        List<IDataHandler<TData>> handlers;
        if (!handlerHash.TryGetValue(key, out handlers))
          return;

        handlersArray = handlers.ToArray();
      }

      foreach (var h in handlersArray)
        h.HandleData(data);
    }

    /// <summary>
    /// Exposing the lock lets outside code hold it across several calls to this class.
    /// </summary>
    public object HandlerHashSync => handlerHashSync;
  }
}
