/*
 * Position row view lifecycle. Attach binds an observer, a PositionRow model and an activator,
 * Detach pairs with it, and ApplySettings takes frontend row settings.
 */
using Jalvivex.ClientTerminal.Part.CommonRowControl;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.PositionRowControl
{
    public interface IPositionRowControlView
    {
        void Attach(ICommonRowControlObserver observer, PositionRow model, IActivator activator);

        void Detach();

        void ApplySettings(IPositionRowControlSettingsFrontend settings);
    }
}
