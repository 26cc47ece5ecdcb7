/*
 * Disposable level 2 view that takes frontend settings and exposes its WPF view model. It also
 * raises PriceLevelClicked with the same event args type that the presenter's event uses.
 */
using System;

using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public interface ILevel2View : ISettingsAware<ILevel2ControlSettingsFrontend>, IDisposable
    {
        Level2Control.WpfLevel2View.ILevel2ViewModel ViewModel { get; }
        event EventHandler<PriceLevelClickedEventArgs> PriceLevelClicked;
    }
}
