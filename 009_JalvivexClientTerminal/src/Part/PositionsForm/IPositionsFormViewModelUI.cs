/*
 * Declares a single IsAsync-marked call for refreshing the positions form's grid settings.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    public interface IPositionsFormViewModelUI
    {
        [IsAsync]
        void UpdateGridSettings();
    }
}
