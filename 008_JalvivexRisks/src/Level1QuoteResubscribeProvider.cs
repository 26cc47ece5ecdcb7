/*
 * Fetches a Level 1 quote for a symbol and market. When none comes back, it subscribes to the
 * symbol and throws, so the current check fails while later updates can reach the provider's
 * cache. If the lookup itself throws the same exception, that is logged at trace level and handled
 * like a missing quote.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.Fees;
using NLog;
using System;

namespace Jalvivex.Risks
{
    public static class Level1QuoteResubscribeProvider
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        public static Level1Quote GetLevel1Quote(ILevel1Provider level1Provider, MajorMarkets market, string symbol)
        {
            Level1Quote level1 = null;
            try
            {
                // The boolean result is ignored; only whether the out value is non-null decides
                // the outcome below.
                level1Provider.TryGetLevel1Quote(symbol, market, out level1);
            }
            catch (Level1QuoteUndefinedException e)
            {
                logger.Trace(e, "Get Level1Quote failed for provider: {0}", level1Provider.GetType());
            }

            if (level1 == null)
            {
                // Each later update is added to the provider's cache if it implements
                // ILevel1ProviderWithCache; otherwise the handler only logs.
                level1Provider.Subscribe(symbol, (sender, args) =>
                {
                    logger.Trace("Try subscribe symbol {0}, {1}", symbol, level1Provider.GetType());

                    (level1Provider as ILevel1ProviderWithCache)?
                        .AddLevel1Quote(args.Quote);
                });

                throw new Level1QuoteUndefinedException(symbol);
            }

            return level1;
        }
    }

    public class Level1QuoteUndefinedException : Exception
    {
        public Level1QuoteUndefinedException(string symbol, string description = "no data") :
            base("Risk validation failed, " + symbol + ": " + description)
        {
            Symbol = symbol;
        }

        public string Symbol { get; private set; }
    }
}
