using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.Fees;
using Jalvivex.Risks.TraderState;
using Xunit;

namespace Jalvivex.Tests.Risks
{
	public class FeesTests
	{
		[Fact]
		public void BrokerCommissionPerShareLotOrPerMoneyVolume()
		{
			var perShare = new ShareVolumeCalculator();
			var lotRate = 1.0.ToCommissionValue(perShare, MajorMarkets.USMARKET);
			Assert.Equal(2.5, perShare.CalculateBrokerCommission(new Execution { ExecutedQty = 250 }, lotRate), 9);
			Assert.Throws<ArgumentException>(() => perShare.CalculateBrokerCommission(new Execution(), new CommissionValue(1)));

			var perMoney = new MoneyVolumeCalculator();
			var rate = 0.001.ToCommissionValue(perMoney, MajorMarkets.UTEX);
			Assert.Equal(2.0, perMoney.CalculateBrokerCommission(new Execution { ExecutedQty = 200, ExecutedPrice = 10 }, rate), 9);
		}
	}
}
