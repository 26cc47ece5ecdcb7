using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Domain
{
    /// <summary>
    /// Описывает интерфейс объекта, привязанного к определенной торговой площадке
    /// </summary>
    public interface IMarketRelated
    {
        /// <summary>
        /// Торговая площадка
        /// </summary>
        MajorMarkets Market { get; }
    }
}
