/*
 * Defines the watch list's display settings in three layers. IWatchListSettings holds the font and
 * the colours for grid, text, selection, bid/ask moves, changed rows and positive, negative or
 * zero values. The backend adds the stored item list, grid settings and a HasValue flag per
 * setting; the frontend exposes the items as a binding list and adds change notification and
 * frontend grid settings.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
    public interface IWatchListSettings
    {
        StorableFont Font { get; set; }
        StorableColor GridBackgroundColor { get; set; }
        StorableColor DefaultFontColor { get; set; }
        StorableColor SelectionBackgroundColor { get; set; }
        StorableColor BidAskUpColor { get; set; }
        StorableColor BidAskDownColor { get; set; }
        StorableColor HighChangedRowBackgroundColor { get; set; }
        StorableColor LowChangedRowBackgroundColor { get; set; }
        StorableColor PositiveValueColor { get; set; }
        StorableColor NegativeValueColor { get; set; }
        StorableColor ZeroValueColor { get; set; }
    }

    /// <summary>
    /// Each of the eleven shared properties has a matching HasValue flag here, plus ItemsHasValue
    /// for the item list; a new setting keeps this pattern by getting its own flag.
    /// </summary>
    public interface IWatchListSettingsBackend : IWatchListSettings, ISettingsBackend, ISavable
    {
        List<WatchListItem> Items { get; set; }
        bool ItemsHasValue { get; set; }
        bool FontHasValue { get; set; }
        bool GridBackgroundColorHasValue { get; set; }
        bool DefaultFontColorHasValue { get; set; }
        bool SelectionBackgroundColorHasValue { get; set; }
        bool BidAskUpColorHasValue { get; set; }
        bool BidAskDownColorHasValue { get; set; }
        bool HighChangedRowBackgroundColorHasValue { get; set; }
        bool LowChangedRowBackgroundColorHasValue { get; set; }
        bool PositiveValueColorHasValue { get; set; }
        bool NegativeValueColorHasValue { get; set; }
        bool ZeroValueColorHasValue { get; set; }
        IDataGridSettingsBackend GridSettings { get; set; }
    }

    public interface IWatchListSettingsFrontend : IWatchListSettings, ISettings, INotifyPropertyChangingEx, INotifyPropertyChanged, ISavable
    {
        /// <summary>
        /// Unlike the backend's settable List, this binding list has only a getter, so callers
        /// change its contents rather than replace it.
        /// </summary>
        ISettingsBindingList<WatchListItem> Items { get; }
        IDataGridSettingsFrontend GridSettings { get; set; }
    }
}
