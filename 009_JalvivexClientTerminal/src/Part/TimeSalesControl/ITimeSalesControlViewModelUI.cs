/*
 * UI-side calls of the time and sales view model. ClearCollections is tagged IsAsync, while
 * InsertRecords carries Background dispatcher priority and takes DequeuedEventArgs of record view
 * models.
 */
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using System.Windows.Threading;

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl {
  public interface ITimeSalesControlViewModelUI {
    [Priority(DispatcherPriority.Background)]
    void InsertRecords(object sender, DequeuedEventArgs<TimeSalesRecordViewModel> records);
    [IsAsync]
    void ClearCollections();
  }
}
