using System;
using System.ComponentModel;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    /// <summary>
    /// Перечисление валют для сборки
    /// </summary>
    public enum Currencies
    {
        /// <summary>
        /// Не указана
        /// </summary>
        [Obsolete("Please use real currencies")]
        [Browsable(false)]
        UNKNOWN = 0,
        /// <summary>
        /// The numeric values are part of the message contract: keep them fixed when adding
        /// currencies, and never reuse 0, which is reserved for the obsolete UNKNOWN.
        /// </summary>
        USD = 1,
        /// <summary>
        /// Currency code 2.
        /// </summary>
        RUR = 2,
        /// <summary>
        /// Currency code 3.
        /// </summary>
        UAH = 3,
        /// <summary>
        /// Currency code 4.
        /// </summary>
        CNY = 4,
        /// <summary>
        /// Currency code 5; the next currency should take 6.
        /// </summary>
        USDT = 5
    }
}
