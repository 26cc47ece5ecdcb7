using System;

namespace Jalvivex.Common.Utils
{
    /// <summary>
    /// Raises an event through a handler the caller has already read from the event field, so a
    /// handler without subscribers (null) is simply skipped.
    /// </summary>
    public static class EventUtil
    {
        public static void Raise(this EventHandler handler, object sender)
        {
            Raise(handler, sender, EventArgs.Empty);
        }

        public static void Raise(this EventHandler handler, object sender, EventArgs e)
        {
            handler?.Invoke(sender, e);
        }

        public static void Raise<T>(this EventHandler<T> handler, object sender, T e)
        {
            handler?.Invoke(sender, e);
        }

        public static void Raise(this Action handler)
        {
            handler?.Invoke();
        }

        public static void Raise<T>(this Action<T> handler, T arg)
        {
            handler?.Invoke(arg);
        }
    }
}
