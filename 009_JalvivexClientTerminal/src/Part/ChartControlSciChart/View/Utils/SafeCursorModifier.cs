/*
 * Wraps a modifier's mouse handler so that an IndexOutOfRangeException thrown by it is logged as a
 * warning and the event is marked unhandled instead of escaping. Any other exception still
 * propagates.
 */
using System;
using NLog;
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    public class SafeCursorModifier: CursorModifier
    {
        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            SafeModifierUtil.SecureMouseHandler(e, base.OnModifierMouseMove);
        }
    }

    public static class SafeModifierUtil
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static void SecureMouseHandler(ModifierMouseArgs e, Action<ModifierMouseArgs> @base)
        {
            try
            {
                @base(e);
            }
            catch (IndexOutOfRangeException ex)
            {
                // Target is the modifier instance, so the log names the concrete subclass together
                // with the handler method.
                logger.Warn(ex, "Exception in {0}.{1}", @base.Target.GetType().Name, @base.Method.Name);
                e.Handled = false;
            }
        }
    }
}
