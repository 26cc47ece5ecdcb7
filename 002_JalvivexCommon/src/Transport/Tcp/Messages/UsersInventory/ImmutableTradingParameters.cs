using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
    /// <summary>
    /// Торговые параметры
    /// </summary>
	[ProtoContract]
	[ProtoBufMessage(MessageType.TradingParametersChange)]
    public class ImmutableTradingParameters : ITradingParameters, ISegmentRelated
    {
        /// <summary>
        /// Логин
        /// </summary>
        [ProtoMember(1)]
        private readonly string login;

		/// <summary>
		/// Название сервера исполнения
		/// </summary>        
		[ProtoMember(2)]
        private readonly string executionServer;

        /// <summary>
        /// Идентификатор сегмента
        /// </summary>
        [ProtoMember(3)]
        private readonly Guid segmentId;

        /// <summary>
        /// BP для кэша
        /// </summary>
        [ProtoMember(4)]
        private readonly double dayBp;

        /// <summary>
        /// BP для овернайта
        /// </summary>
        [ProtoMember(5)]
        private readonly double nightBp;

        /// <summary>
        /// Максимальное количество лотов в ордере
        /// </summary>
        [ProtoMember(6)]
        private readonly long orderShareLimit;

        /// <summary>
        /// Максимальное количество лотов всего
        /// </summary>
        [ProtoMember(7)]
        private readonly long positionShareLimit;

        /// <summary>
        /// Стоп-лосс в процентах от маржинального счета
        /// </summary>
        [ProtoMember(8)]
        private readonly double stopLoss;

	    /// <summary>
        /// Максимальное число одновременно бронируемых бумаг
        /// </summary>
        [ProtoMember(9)]
        private readonly int maxOpenPositions;

        /// <summary>
        /// PCT_AUTOFLAT пороговое значение для автозакрытия позиции, чтобы обеспечить маржу на перевыставление стоп-лоссов
        /// </summary>
        [ProtoMember(10)]
        private readonly double pctAutoFlat;

        /// <summary>
        /// Код доступа к параметрам риск-менеджмента
        /// </summary>
        [ProtoMember(11)]
        private readonly RiskManagementStyle riskStyle;

        /// <summary>
        /// Комиссионная ставка
        /// </summary>
        [ProtoMember(12)]
        private readonly double commissionRate;

        /// <summary>
        /// BP заблокирован
        /// </summary>
        [ProtoMember(13)]
        private readonly bool isBlocked;
        
	    /// <summary>
	    /// Порог min баланса, 1%
	    /// </summary>
	    [ProtoMember(14)]
	    private readonly double minBalanceThreshold;

	    /// <summary>
	    /// Идентификатор пользователя
	    /// </summary>
		[ProtoMember(15)]
        private readonly string userId;

		/// <summary>
        /// Конструктор для сериализации
        /// </summary>
        protected ImmutableTradingParameters()
        {
        }

        /// <summary>
        /// Конструктор для использования в приложениях
        /// </summary>
        public ImmutableTradingParameters(
            string login,
            string userId,
            string executionServer,
            Guid segmentId,
            double dayBp,
            double nightBp,
            long orderShareLimit,
            long positionShareLimit,
            double stopLoss,
            int maxOpenPositions,
            double pctAutoFlat,
            RiskManagementStyle riskStyle,
            double commissionRate,
            bool isBlocked,
            double minBalanceThreshold)
        {
            // Values are stored as given with no validation; a null login or userId is kept and
            // handled as null by Equals and GetHashCode.
            this.login = login;
            this.userId = userId;
			this.executionServer = executionServer;
            this.segmentId = segmentId;
            this.dayBp = dayBp;
            this.nightBp = nightBp;
            this.orderShareLimit = orderShareLimit;
            this.positionShareLimit = positionShareLimit;
            this.stopLoss = stopLoss;
	        this.maxOpenPositions = maxOpenPositions;
	        this.pctAutoFlat = pctAutoFlat;
	        this.riskStyle = riskStyle;
	        this.commissionRate = commissionRate;
            this.isBlocked = isBlocked;
            this.minBalanceThreshold = minBalanceThreshold;
        }

        /// <summary>
        /// Логин
        /// </summary>
        public string Login
        {
            get { return login; }
        }

        /// <summary>
        /// Идентификатор пользователя
        /// </summary>
        public string UserId
        {
            get { return userId; }
        }

        /// <summary>
        /// Название сервера исполнения
        /// </summary>
        public string ExecutionServer
        {
            get { return executionServer; }
        }

        /// <summary>
        /// Идентификатор сегмента
        /// </summary>
        public Guid SegmentId
        {
            get { return segmentId; }
        }

        /// <summary>
        /// Торговый рынок
        /// </summary>
        public MajorMarkets Market
        {
            // Derived on every call from the segment id rather than stored, so it is never
            // serialized and always follows SegmentId.
            get { return segmentId.ToMajorMarket(); }
        }

        /// <summary>
        /// BP для кэша
        /// </summary>
        public double DayBP
        {
            get { return dayBp; }
        }

        /// <summary>
        /// BP для овернайта
        /// </summary>
        public double NightBP
        {
            get { return nightBp; }
        }

        /// <summary>
        /// Максимальное количество лотов в ордере
        /// </summary>
        public long OrderShareLimit
        {
            get { return orderShareLimit; }
        }

        /// <summary>
        /// Максимальное количество лотов всего
        /// </summary>
        public long PositionShareLimit
        {
            get { return positionShareLimit; }
        }

        /// <summary>
        /// Стоп-лосс в процентах от маржинального счета
        /// </summary>
        public double StopLoss
        {
            get { return stopLoss; }
        }

        /// <summary>
        /// Максимальное число одновременно бронируемых бумаг
        /// </summary>
        public int MaxOpenPositions
        {
            get { return maxOpenPositions; }
        }

        /// <summary>
        /// PCT_AUTOFLAT пороговое значение для автозакрытия позиции, чтобы обеспечить маржу на перевыставление стоп-лоссов
        /// </summary>
        public double PctAutoFlat
        {
            get { return pctAutoFlat; }
        }

        /// <summary>
        /// Stored and serialized as field 11; it takes part in both Equals and the hash.
        /// </summary>
        public RiskManagementStyle RiskStyle
        {
            get { return riskStyle; }
        }

        /// <summary>
        /// Комиссионная ставка
        /// </summary>
        public double CommissionRate
        {
            get { return commissionRate; }
        }

        /// <summary>
        /// BP заблокирован
        /// </summary>
        public bool IsBlocked
        {
            get { return isBlocked; }
        }

        /// <summary>
        /// Порог min баланса, 1%
        /// </summary>
        public double MinBalanceThreshold
        {
            get { return minBalanceThreshold; }
        }

        /// <summary>
        /// Создать новый инстанс торговых пареметров но с другим параметром блокировки
        /// </summary>
        public ImmutableTradingParameters WithIsBlocked(bool blocked)
        {
            // Copies every field except the blocked flag. A field added to the class must also be
            // added here and in WithExeServer, or the copy resets it to its default.
            return new ImmutableTradingParameters(
                login,
                UserId,
                executionServer,
                segmentId,
                DayBP,
                nightBp,
                orderShareLimit,
                positionShareLimit,
                stopLoss,
                maxOpenPositions,
                pctAutoFlat,
                riskStyle,
	            commissionRate,
                blocked,
                minBalanceThreshold);
        }

        /// <summary>
        /// Создать новый инстанс торговых параметров но с другим сервером исполнения
        /// </summary>
        public ImmutableTradingParameters WithExeServer(string exeServer)
        {
            // Same copy as WithIsBlocked but replacing only the execution server; a null exeServer
            // is stored as null.
            return new ImmutableTradingParameters(
                login,
                UserId,
                exeServer,
                segmentId,
                DayBP,
                nightBp,
                orderShareLimit,
                positionShareLimit,
                stopLoss,
                maxOpenPositions,
                pctAutoFlat,
                riskStyle,
				commissionRate,
                isBlocked,
                minBalanceThreshold);
        }

        /// <summary>
        /// Сравнить с другими параметрами
        /// </summary>
        public bool Equals(ImmutableTradingParameters other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Login is compared ignoring case, so "Trader" and "trader" match. UserId is compared
            // case-sensitively even though the hash lowercases it; that is still consistent,
            // because equal ids give equal lowercase hashes.
            return string.Equals(login?.ToLowerInvariant(), other.login?.ToLowerInvariant()) && string.Equals(UserId, other.UserId)
                && string.Equals(executionServer, other.executionServer)
                && segmentId == other.segmentId
                && dayBp.Equals(other.dayBp)
                && nightBp.Equals(other.nightBp)
                && orderShareLimit == other.orderShareLimit
                && positionShareLimit == other.positionShareLimit
                && stopLoss.Equals(other.stopLoss)
                && maxOpenPositions == other.maxOpenPositions
                && pctAutoFlat.Equals(other.pctAutoFlat)
                && riskStyle == other.riskStyle
                && commissionRate.Equals(other.commissionRate)
                && isBlocked.Equals(other.isBlocked)
                && minBalanceThreshold.Equals(other.minBalanceThreshold);
        }

		public override string ToString()
		{
			TradingMarkets mkt;
			// The conversion result is ignored; the string is built even when the segment does not
			// map to a market.
			segmentId.TryConvertToTradingMarket(out mkt);
			return $"Login: {login}, UserId: {UserId}, ExecutionServer: {executionServer}, SegmentId: {segmentId}({mkt}), DayBp: {dayBp}, NightBp: {nightBp}, "
			  + $"OrderShareLimit: {orderShareLimit}, PositionShareLimit: {positionShareLimit}, StopLoss: {stopLoss}, MaxOpenPositions: {maxOpenPositions}, "
			  + $"PctAutoFlat: {pctAutoFlat}, RiskStyle: {riskStyle}, ComissionRate: {commissionRate}, IsBlocked: {isBlocked}, MinBalanceThreshold: {minBalanceThreshold}";
		}

	    /// <summary>
	    /// Must hash only what Equals compares. Login is lowercased to match the case-insensitive
	    /// comparison, so equal objects give equal hashes.
	    /// </summary>
	    public override int GetHashCode()
	    {
		    // Overflow of the multiply-xor chain is expected and must wrap rather than throw in a
		    // checked build.
		    unchecked
		    {
			    var hashCode = DayBP.GetHashCode();
			    // A null login contributes 0, so null and an unset login hash the same, in line
			    // with string.Equals treating two nulls as equal.
			    hashCode = (hashCode*397) ^ (Login?.ToLowerInvariant().GetHashCode() ?? 0);
			    hashCode = (hashCode*397) ^ (UserId?.ToLowerInvariant().GetHashCode() ?? 0);
			    hashCode = (hashCode*397) ^ (executionServer?.GetHashCode() ?? 0);
			    hashCode = (hashCode*397) ^ NightBP.GetHashCode();
			    hashCode = (hashCode*397) ^ OrderShareLimit.GetHashCode();
			    hashCode = (hashCode*397) ^ PositionShareLimit.GetHashCode();
			    hashCode = (hashCode*397) ^ StopLoss.GetHashCode();
			    hashCode = (hashCode*397) ^ MaxOpenPositions;
			    hashCode = (hashCode*397) ^ PctAutoFlat.GetHashCode();
			    hashCode = (hashCode*397) ^ (int) RiskStyle;
			    hashCode = (hashCode*397) ^ CommissionRate.GetHashCode();
			    hashCode = (hashCode*397) ^ MinBalanceThreshold.GetHashCode();
			    hashCode = (hashCode*397) ^ IsBlocked.GetHashCode();
				// Each step is (h*397)^x; for example h=1 and x=2 gives 397^2=399. Reordering
				// lines changes every hash value, which matters only for hashes kept outside the
				// process.
				hashCode = (hashCode * 397) ^ SegmentId.GetHashCode();
			    return hashCode;
		    }
	    }
    }
}
