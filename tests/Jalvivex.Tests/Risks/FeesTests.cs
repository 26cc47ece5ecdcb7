/*
 * Exercises exchange-fee and broker-commission calculation on stub inputs. A US mid-market
 * ExchangeFeesGenerator is built from fixed rates, a symbol provider that reports every symbol as
 * a Nasdaq instrument, and penny-stock settings. CalculateExchangeFees then writes per-scheme fees
 * into the execution's DraftExchFees, which the tests read back by scheme name. A separate test
 * checks per-lot and per-money-volume broker commissions.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.InstrumentsInfo;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.Fees;
using Jalvivex.Risks.TraderState;
using Xunit;

namespace Jalvivex.Tests.Risks
{
	public class FeesTests
	{
		/// <summary>
		/// FindEcnRate gives 0.2 only for liquidity flag "A" and null otherwise, which is how the
		/// tests steer between a special ECN rate and the default 0.3.
		/// </summary>
		private class Rates : IExchangeRatesCache
		{
			public void Start() { }
			public void Stop() { }
			public double? FindEcnRate(MajorMarkets market, string destination, string liquidityFlag) => liquidityFlag == "A" ? 0.2 : (double?)null;
			public double GetDefaultEcnRate(MajorMarkets market) => 0.3;
			public double GetNsccRate(MajorMarkets market) => 0.01;
			public double GetNyseTafRate(MajorMarkets market) => 0.0001;
			public double GetNasdaqRate(MajorMarkets market) => 0.5;
			public double GetClearingRate(MajorMarkets market) => 0.0002;
			public double GetSecRate(MajorMarkets market) => 27.8;
		}

		private class Symbols : ISymbolsInfoProvider
		{
			public IEnumerable<FinancialInstrument> GetSymbolsByMarket(MajorMarkets market) => Array.Empty<FinancialInstrument>();
			public bool IsNsdqInstrument(string symbol) => true;
		}

		private class PennySettings : IPennyStockFeeSettingsProvider
		{
			/// <summary>
			/// Penny threshold 5 and per-share rate 0.003: the 2.0 sell of 1000 shares is charged
			/// 0.003 × 1000 = 3.0, while the 10.0 buy is charged nothing.
			/// </summary>
			public IPennyStockFeeSettingsProvider.FeeSettings Get() => new IPennyStockFeeSettingsProvider.FeeSettings(5, 0.003);
		}

		private static ExchangeFeesGenerator UsMidFees() => new ExchangeFeesGenerator(new Rates(),
			new UsMidNasdaqFeeCalculator(new Symbols()), new UsMidNyseTafFeeCalculator(), new UsMidSecFeeCalculator(),
			new UsMidNsccFeeCalculator(), new UsMidClearingFeeCalculator(), new UsMidEcnFeesCalculator(),
			new PennyStockFeeCalculator(MajorMarkets.USMID, new PennySettings()));

		/// <summary>
		/// The symbol carries the USMID suffix that the generator's calculators match, and the
		/// destination defaults to EDGA rather than a BATS venue.
		/// </summary>
		private static Execution Exec(Side side, long qty, double price, string flag = null, string destination = "EDGA") =>
			new Execution { Id = "e1", Symbol = "AAA~USMID", Side = side, ExecutedQty = qty, ExecutedPrice = price, LiquidityFlag = flag, Destination = destination };

		[Fact]
		public void EachFeeSchemeChargesASellExecution()
		{
			var execution = Exec(Side.Sell, 1000, 2.0);
			UsMidFees().CalculateExchangeFees(execution, 1000, 0, null);

			// The expected values match rate × shares for NYSE/TAF (0.0001 × 1000 = 0.1) and
			// Clearing (0.0002 × 1000 = 0.2). SEC is 27.8 per million of the 2000 traded (0.0556),
			// and the default ECN rate is applied per 100 shares (0.3 × 10 = 3.0).
			var fees = execution.DraftExchFees;
			Assert.Equal(0.5, fees.FindEcnFee("NASDAQ").Value, 9);
			Assert.Equal(0.1, fees.FindEcnFee("NYSE/TAF").Value, 9);
			Assert.Equal(0.0556, fees.FindEcnFee("SEC").Value, 9);
			Assert.Equal(0.04, fees.FindEcnFee("NSCC").Value, 9);
			Assert.Equal(0.2, fees.FindEcnFee("Clearing").Value, 9);
			Assert.Equal(3.0, fees.DefaultEcnFee.Value, 9);
			Assert.Equal(3.0, fees.FindEcnFee("PennyStockFee").Value, 9);
		}

		[Fact]
		public void FeeRulesSkipOrReplaceCharges()
		{
			// A buy with earlier related executions, a special ECN rate and a price above the penny threshold.
			var buy = Exec(Side.Buy, 500, 10.0, "A");
			// With a non-empty list of related executions, NASDAQ is charged 0. The buy side drops
			// SEC, and the special rate gives 0.2 × 5 lots = 1.0 ECN fee.
			UsMidFees().CalculateExchangeFees(buy, 500, 0, new[] { new Execution() });
			Assert.Null(buy.DraftExchFees.FindEcnFee("SEC"));
			Assert.Equal(0, buy.DraftExchFees.FindEcnFee("NASDAQ"));
			Assert.Null(buy.DraftExchFees.FindEcnFee("PennyStockFee"));
			Assert.Equal(1.0, buy.DraftExchFees.DefaultEcnFee.Value, 9);

			// BATS keeps an ECN fee it already has when no special rate applies.
			var bats = Exec(Side.Buy, 500, 10.0, destination: "BATSZ");
			// This is preset before calculation; with no liquidity flag FindEcnRate returns null,
			// so the BATSZ destination keeps this 0.7.
			bats.DraftExchFees.DefaultEcnFee = 0.7;
			UsMidFees().CalculateExchangeFees(bats, 500, 0, null);
			Assert.Equal(0.7, bats.DraftExchFees.DefaultEcnFee);

			// Calculators of another market leave the execution alone.
			var other = new Execution { Symbol = "AAA~USUSDT", Side = Side.Sell, ExecutedQty = 100, ExecutedPrice = 1 };
			UsMidFees().CalculateExchangeFees(other, 100, 0, null);
			Assert.Equal(0, other.DraftExchFees.Sum);
		}

		[Fact]
		public void BrokerCommissionPerShareLotOrPerMoneyVolume()
		{
			var perShare = new ShareVolumeCalculator();
			// ToCommissionValue ties the rate to the calculator and market; 1.0 per 100-share lot
			// on 250 shares gives 2.5.
			var lotRate = 1.0.ToCommissionValue(perShare, MajorMarkets.USMARKET);
			Assert.Equal(2.5, perShare.CalculateBrokerCommission(new Execution { ExecutedQty = 250 }, lotRate), 9);
			// A CommissionValue built directly, without ToCommissionValue, is refused with
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => perShare.CalculateBrokerCommission(new Execution(), new CommissionValue(1)));

			var perMoney = new MoneyVolumeCalculator();
			var rate = 0.001.ToCommissionValue(perMoney, MajorMarkets.UTEX);
			// 0.001 of the money volume 200 × 10 = 2000 gives 2.0.
			Assert.Equal(2.0, perMoney.CalculateBrokerCommission(new Execution { ExecutedQty = 200, ExecutedPrice = 10 }, rate), 9);
		}
	}
}
