/*
 * Shares one static timer ticking about every 1/60 second; Tick subscribers attach straight to
 * that timer's event.
 */
using System;
using System.Threading;
using Jalvivex.Common.Threading.TimerThread;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    public static class SixtyFpsService
    {
        public static event EventHandler Tick { add { timer.Tick += value; } remove { timer.Tick -= value; } }

        private static readonly DispatcherThreadTimer timer = new DispatcherThreadTimer(TimeSpan.FromSeconds(1.0 / 60.0), ApartmentState.MTA, "60 FPS Timer", true);
    }
}
