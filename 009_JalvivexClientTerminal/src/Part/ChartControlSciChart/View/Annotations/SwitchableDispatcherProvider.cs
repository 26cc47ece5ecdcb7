/*
 * Wraps a dispatcher so that delegates run inline on the calling thread until Enable is called,
 * and only after that go to the inner dispatcher. While disabled, DispatcherThread reports null,
 * so callers see no dispatcher thread. Enable works in one direction only, and the volatile flag
 * lets other threads see the switch without a lock.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.Common.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations;

public class SwitchableDispatcherProvider : IDispatcherProvider
{
    private readonly IDispatcherProvider innerDispatcher;
    private volatile bool enabled;

    public SwitchableDispatcherProvider(IDispatcherProvider innerDispatcher)
    {
        this.innerDispatcher = innerDispatcher;
    }

    public IDispatcherTaskResult RunOnDispatcher(Action action,
        AsyncInvocationType async = AsyncInvocationType.Synchronous, int msTimeOut = 5000,
        DispatcherPriority priority = DispatcherPriority.Normal)
    {
        return RunOnDispatcher((Delegate)action, async, msTimeOut, DispatcherPriority.Normal);
    }

    public IDispatcherTaskResult RunOnDispatcher(Delegate method, AsyncInvocationType async = AsyncInvocationType.Synchronous,
        int msTimeOut = 5000, DispatcherPriority priority = DispatcherPriority.Normal,
        params object[] args)
    {
        // While disabled, the delegate is invoked at once through DynamicInvoke and its return
        // value is wrapped as an already finished result, and the async mode, timeout and priority
        // are ignored.
        if (!enabled)
            return new DispatcherSynchronousTaskResult<object>(method.DynamicInvoke(args));
        
        return innerDispatcher.RunOnDispatcher(method, async, msTimeOut, priority, args);
    }

    public Thread DispatcherThread
    {
        get
        {
            if (!enabled)
                return null;
            
            return innerDispatcher.DispatcherThread;
        }
    }

    public void Enable()
    {
        enabled = true;
    }
}
