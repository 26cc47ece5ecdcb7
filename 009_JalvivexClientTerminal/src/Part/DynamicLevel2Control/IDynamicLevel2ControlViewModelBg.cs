/*
 * Background-side calls for level 2. Five handlers, each flagged IsAsync, cover level 1 quotes,
 * order updates, position changes, unrealized position changes and link changes; a model rebuild
 * and a snapshot getter complete the set.
 */
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    public interface IDynamicLevel2ControlViewModelBg
    {
        [IsAsync]
        void OnDataServiceLevel1Quote(object sender, Level1QuoteEventArgs e);

        [IsAsync]
        void OnExecutionServiceOrderUpdated(object sender, OrderUpdatedEventArgs e);

        [IsAsync]
        void OnExecutionServicePositionChanged(object sender, PositionChangedEventArgs e);

        /// <summary>
        /// Unlike the handlers, RebuildModel and GetLevel2Snapshot carry no IsAsync flag, and the
        /// snapshot getter returns a value that its caller has to wait for.
        /// </summary>
        void RebuildModel();

        L2QuoteSnapShot GetLevel2Snapshot();

        [IsAsync]
        void OnExecutionQueryServicePositionUnrealizedChanged(object sender, PositionUnrealizedChangedEventArgs e);

        [IsAsync]
        void OnExecutionQueryServiceLinkChanged(object sender, LinkChangedEventArgs<string> e);
    }
}
