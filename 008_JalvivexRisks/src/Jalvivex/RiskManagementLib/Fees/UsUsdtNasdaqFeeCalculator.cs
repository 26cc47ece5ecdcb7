/*
 * Reuses the base Nasdaq fee calculator here, passing both constructor arguments straight through
 * and adding no members.
 */
namespace Jalvivex.RiskManagementLib.Fees;

using Jalvivex.Common.InstrumentsInfo;
using Jalvivex.Config.Enums;

public class UsUsdtNasdaqFeeCalculator(ISymbolsInfoProvider symbolsProvider, MajorMarkets market)
    : Jalvivex.Risks.Fees.NasdaqFeeCalculator((symbolsProvider), (market));
