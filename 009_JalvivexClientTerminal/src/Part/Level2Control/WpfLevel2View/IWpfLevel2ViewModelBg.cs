/*
 * Background-side row operations of the level 2 view model. UpdateRows, ClearRows and
 * RereadRowsFromModel are marked IsAsync, while DisposeRows is not.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.Level2Control.WpfLevel2View
{
    public interface IWpfLevel2ViewModelBg
    {
        [IsAsync]
        void UpdateRows();
        [IsAsync]
        void ClearRows();
        [IsAsync]
        void RereadRowsFromModel();
        void DisposeRows();
    }
}
