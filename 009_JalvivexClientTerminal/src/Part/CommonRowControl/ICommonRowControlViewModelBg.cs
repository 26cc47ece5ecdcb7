/*
 * Background-side calls for the row, each flagged IsAsync. They react to a grid column added at an
 * index or removed from an old index, and they apply a whole new set of grid settings at once.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    /// <summary>
    ///  ViewModel level Background functionality for CommonRowControl
    /// </summary>
    public interface ICommonRowControlViewModelBg
    {
        [IsAsync]
        void OnSettingsColumnAdded(DataGridColumnSettings item, int index);
        [IsAsync]
        void OnSettingsColumnRemoved(DataGridColumnSettings item, int oldindex);
        [IsAsync]
        void ApplyNewSettings(IDataGridSettingsFrontend dataGridSettings);
    }
}
