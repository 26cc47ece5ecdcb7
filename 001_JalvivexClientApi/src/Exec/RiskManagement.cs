/*
 * Client-side risk check for an order. Validate resolves the trader state, trading parameters and
 * borrow state, bundles them into a ClientValidationContext, runs every pre-processor, and then
 * runs the validators in their injected order. The first validator that returns a non-null result
 * decides the rejection. A null return from Validate means the order passed.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Risks;
using Jalvivex.Risks.RiskManagement;
using Jalvivex.Risks.TraderState;
using NLog;

namespace Jalvivex.ClientApi.Exec
{
    public class RiskManagement : IRiskManagement
    {
        private readonly ILevel1Provider level1Provider;
        private readonly IGenericTraderStateRegistry<IClientTraderState> _registry;
        private readonly ICurrentUserParametersProvider<ImmutableTradingParameters> traderParametersProvider;
        private readonly IEasyToBorrowService _easyToBorrowService;

        private readonly IList<IPreProcessor> _preProcessors;
        private readonly IList<IOrderValidator> _validators;

        public RiskManagement(
            ILevel1Provider level1Provider,
            IGenericTraderStateRegistry<IClientTraderState> registry,
            ICurrentUserParametersProvider<ImmutableTradingParameters> traderParametersProvider,
            IEasyToBorrowService easyToBorrowService,
            IEnumerable<IOrderValidator> validators,
            IEnumerable<IPreProcessor> preProcessors)
        {
            this.level1Provider = level1Provider;
            _registry = registry;
            this.traderParametersProvider = traderParametersProvider;
            _easyToBorrowService = easyToBorrowService;
            // Both sequences are copied to lists once, so every Validate call walks the same
            // validators in the same order.
            _validators = validators.ToList();
            _preProcessors = preProcessors.ToList();
        }

        public ValidationResult Validate(Order order)
        {
            var traderState = _registry.FindOrCreate(order.CreateSegmentMarketAndLogin());
            // A null result from FindOrCreate is treated as no access for this segment, market and
            // login.
            if (traderState == null)
            {
                return new ValidationResult(RejectReasons.RiskCheckFailure,
                    Strings.T("User has no access to the market"));
            }

            var tradingParameters = traderParametersProvider.FindParameters(order.SegmentId);
            if (tradingParameters == null)
            {
                return new ValidationResult(RejectReasons.RiskCheckFailure,
                    Strings.T("User has no appropriate trading parameters to the market"));
            }

            var borrowState = _easyToBorrowService.FindBorrowState(order.Symbol, order.TraderId, order.SegmentId);
            IValidationContext validationContext = new ClientValidationContext(order, borrowState,
                traderState, level1Provider, tradingParameters);

            // Pre-processors run before any validator and all receive the same order and context.
            // They sit outside the try block, so their exceptions, including
            // StopValidationException, reach the caller.
            foreach (var preProcessor in _preProcessors)
            {
                preProcessor.Process(order, validationContext);
            }

            foreach (var validator in _validators)
            {
                // StopValidationException ends validation early as a pass: the loop breaks, the
                // remaining validators are skipped and null is returned. Other exceptions
                // propagate.
                try
                {
                    var validationResult = validator.Validate(order, validationContext);
                    if (validationResult != null)
                    {
                        return validationResult;
                    }
                }
                catch (StopValidationException)
                {
                    //passed
                    break;
                }
            }

            return null;
        }
    }
}
