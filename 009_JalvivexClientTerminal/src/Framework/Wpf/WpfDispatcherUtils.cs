/*
 * Reports whether the calling thread's WPF Dispatcher has a message-loop frame running, by reading
 * a non-public frame counter through reflection once cached in a static field.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;

namespace Jalvivex.ClientTerminal.Framework.Wpf
{
    public static class WpfDispatcherUtils
    {
        private static readonly Type dispatcherType = typeof(Dispatcher);
        private static readonly FieldInfo frameDepthField = dispatcherType.GetField("_frameDepth", BindingFlags.NonPublic | BindingFlags.Instance);

        public static bool IsInsideDispatcher()
        {
            Dispatcher current = Dispatcher.FromThread(Thread.CurrentThread);

            // A thread that never created a Dispatcher has none, so it cannot be inside one.
            if (current == null)
                return false;

            // A nonzero depth means at least one pushed frame is still active on this thread.
            return (int) frameDepthField.GetValue(current) != 0;
        }
    }
}
