/*
 * Contract of the new high / new low view model. It combines disposal, property change
 * notification, typed and untyped settings awareness, and the UI and Bg call sets. It exposes
 * separate high and low row collections, a selected row, grid settings, filter service setup,
 * ticker get and set, and a TickerChanged event.
 */
using Jalvivex.ClientApi.Filter;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using System;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowControl
{
    public interface INewHighNewLowControlViewModel : IDisposable, System.ComponentModel.INotifyPropertyChanged,
        ISettingsAware<INewHighNewLowControlSettingsFrontend>, ISettingsAware,
        INewHighNewLowControlViewModelUI, INewHighNewLowControlViewModelBg
    {
        System.Collections.ObjectModel.ObservableCollection<NewHighNewLowRow> HighRows { get; }
        System.Collections.ObjectModel.ObservableCollection<NewHighNewLowRow> LowRows { get; }

        NewHighNewLowRow SelectedRow { get; set; }
        IDataGridSettingsFrontend GridSettings { get; }

        void SetUp(IFilterService filterService);
        void SetTicker(string symbol);
        string GetCurrentSymbol();

        event EventHandler TickerChanged;
    }
}
