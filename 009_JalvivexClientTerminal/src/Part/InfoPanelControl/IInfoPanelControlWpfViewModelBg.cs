/*
 * Background-side contract of the info panel's WPF view model. One method takes a new link, and
 * the other three have the sender-and-args shape of event handlers, for position changes,
 * execution resets and link changes. All four methods are marked IsAsync.
 */
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.InfoPanelControl
{
    public interface IInfoPanelControlWpfViewModelBg
    {
        [IsAsync]
        void SetLinkImpl(LinkInfo newLinkInfo);
        [IsAsync]
        void OnExecutionServicePositionChanged(object sender, PositionChangedEventArgs e);
        
        [IsAsync]
        void OnResetExecutionServiceExecutionReset(object sender, ExecutionResetEventArgs e);
        
        [IsAsync]
        void OnLinkableExecutionQueryServiceLinkChanged(object sender, LinkChangedEventArgs<string> e);
        
    }
}
