/*
 * Settings for the window dispatcher form: a CPU refresh delay, plus the column and
 * ListSortDirection used to sort its list. The backend adds one HasValue flag per setting, three
 * in all.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.WindowDispatcher.Control;
using Jalvivex.Common.Utils;
using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Part.WindowDispatcher
{
    public interface IWindowDispatcherFormSettings
    {
        int CpuRefreshDelay { get; set; }
        WindowDispatcherColumn SortColumn { get; set; }
        ListSortDirection SortDirection { get; set; }

    }

    public interface IWindowDispatcherFormSettingsBackend : IWindowDispatcherFormSettings, ISettingsBackend, ISavable
    {
        bool CpuRefreshDelayHasValue { get; set; }
        bool SortColumnHasValue { get; set; }
        bool SortDirectionHasValue { get; set; }
    }
}
