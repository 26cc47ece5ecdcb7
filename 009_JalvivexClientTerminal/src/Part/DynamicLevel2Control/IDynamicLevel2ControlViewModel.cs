/*
 * Disposable level 2 view model, wired up by a single Init call. That call takes the data, trading
 * mode, execution and level 2 services plus an int capacity. The model also offers an update check
 * and an IsSingleEcn flag.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using System;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    public interface IDynamicLevel2ControlViewModel : IDisposable
    {
        void Init(
            ILinkDataService dataService,
            ITradingModeIdentity tradingModeIdentity,
            IExecutionServiceRouter managerExecutionService,
            ILinkableExecutionQueryService executionQueryService,
            ILevel2Provider level2Provider,
            int capacity);

        void CheckL2Updated();

        bool IsSingleEcn { get; }
    }
}
