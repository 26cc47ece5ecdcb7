/*
 * Contract for the level 2 view. It is settings-aware for the frontend settings, exposes its view
 * model, raises PriceLevelClicked, and can center itself or be destroyed.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Level2Control;
using System;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    public interface IDynamicLevel2ControlView : ISettingsAware<IDynamicLevel2ControlSettingsFrontend>
    {
        IDynamicLevel2ControlViewModel ViewModel { get;  }

        event EventHandler<PriceLevelClickedEventArgs> PriceLevelClicked;

        void CenterView();

        void Destroy();
    }
}
