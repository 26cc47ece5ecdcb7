/*
 * Declares one IsAsync-marked call that takes the target row collection along with a
 * FilterResponse. Because of that, the same method can feed both HighRows and LowRows.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.Transport.Tcp.Messages.Filters;
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowControl
{
    public interface INewHighNewLowControlViewModelUI
    {
        [IsAsync]
        void InsertAtTop(ObservableCollection<NewHighNewLowRow> collection, FilterResponse response);
    }
}
