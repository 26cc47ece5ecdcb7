/*
 * Contract of the level 2 WPF view model. It takes frontend settings, raises property change
 * notifications, and has an IsVertical flag and a settable Level1Quote. Attach hands it the data,
 * execution query, level 2 provider and trading mode services.
 */
using System.ComponentModel;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.Level2Control.WpfLevel2View
{
    public interface ILevel2ViewModel : ISettingsAware<ILevel2ControlSettingsFrontend>, INotifyPropertyChanged
    {
        bool IsVertical { get; set; }

        void Attach(ILinkDataService dataService, ILinkableExecutionQueryService linkableExecutionQueryService,
            ILevel2Provider level2Provider, ITradingModeIdentity tradingModeIdentity);

        Level1Quote L1Quote { get; set; }
    }
}
