using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
    /// <summary>
    /// Доступ к данным
    /// </summary>
	[ProtoContract]
	[ProtoBufMessage(MessageType.DataParametersChange)]
    public class ImmutableDataParameters : ISegmentRelated, IEquatable<ImmutableDataParameters>
    {
        /// <summary>
        /// Логин
        /// </summary>
        [ProtoMember(1)]
        private readonly string login;

        /// <summary>
        /// Доступ к уровню 1 котировок
        /// </summary>
        [ProtoMember(3)]
        private readonly int level1Limit;

        /// <summary>
        /// Доступ к уровню 2 котировок
        /// </summary>
        [ProtoMember(4)]
        private readonly int level2Limit;

        /// <summary>
        /// Идентификатор сегмента
        /// </summary>
        [ProtoMember(5)]
        private readonly Guid segmentId;

        /// <summary>
        /// Название сервера данных
        /// </summary>
		[ProtoMember(6)]
        private readonly string dataServer;

	    /// <summary>
	    /// Конструктор для сериализации
	    /// </summary>
	    protected ImmutableDataParameters()
		{
		}

		/// <summary>
		/// Конструктор для использования в приложениях
		/// </summary>
		public ImmutableDataParameters(string login, string dataServer, Guid segmentId, int level1Limit, int level2Limit)
        {
	        // Values are stored as given; no range or null checks are made on the limits or the
	        // login.
	        this.login = login;
	        this.dataServer = dataServer;
	        this.segmentId = segmentId;
	        this.level1Limit = level1Limit;
	        this.level2Limit = level2Limit;
        }

        /// <summary>
        /// Логин
        /// </summary>
        public string Login
        {
            get { return login; }
        }

		/// <summary>
		/// Название сервера данных
		/// </summary>
		public string DataServer => dataServer;

	    /// <summary>
        /// Идентификатор сегмента
        /// </summary>
        public Guid SegmentId
        {
            get { return segmentId; }
        }

        /// <summary>
        /// Доступ к уровню 1 котировок
        /// </summary>
        public int Level1Limit
        {
            get { return level1Limit; }
        }

        /// <summary>
        /// Доступ к уровню 2 котировок
        /// </summary>
        public int Level2Limit
        {
            get { return level2Limit; }
        }

        /// <summary>
        /// Сравнить с другим параметрами
        /// </summary>
        public bool Equals(ImmutableDataParameters other)
        {
            // Null check first, so the field comparisons below never see a null other.
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Login is compared case-sensitively here, unlike in ImmutableTradingParameters.
            // GetHashCode is overridden below to match the fields compared here.
            return string.Equals(login, other.login)
                   && string.Equals(dataServer, other.dataServer)
                   && segmentId == other.segmentId
                   && level1Limit == other.level1Limit
                   && level2Limit == other.level2Limit;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = login != null ? login.GetHashCode() : 0;
                hash = (hash * 397) ^ (dataServer != null ? dataServer.GetHashCode() : 0);
                hash = (hash * 397) ^ segmentId.GetHashCode();
                hash = (hash * 397) ^ level1Limit;
                hash = (hash * 397) ^ level2Limit;
                return hash;
            }
        }

		public override string ToString()
		{
			TradingMarkets mkt;
			// The result of the conversion is ignored; when it fails, mkt keeps whatever the out
			// call assigned and is printed as is.
			segmentId.TryConvertToTradingMarket(out mkt);
			return $"Login: {login}, DataServer: {dataServer}, SegmentId: {segmentId}({mkt}), Level1Limit: {level1Limit}, Level2Limit: {level2Limit}";
		}
	}
}
