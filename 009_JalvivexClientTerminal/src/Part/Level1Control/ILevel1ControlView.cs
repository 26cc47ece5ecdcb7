/*
 * View of the level 1 control. Attach hands it an observer, a Level1Row model and an activator,
 * Detach is the call without arguments that goes with it, and ApplySettings takes frontend
 * settings.
 */
using Jalvivex.ClientTerminal.Part.CommonRowControl;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Level1Control
{
    public interface ILevel1ControlView
    {
        void Attach(ICommonRowControlObserver level1Observer, Level1Row level1ControlModel, IActivator activator);
        void Detach();
        void ApplySettings(ILevel1ControlSettingsFrontend iDataGridSettingsFrontend);
    }

}
