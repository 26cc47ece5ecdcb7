/*
 * Quote lines keyed by double price, with bounds setting, lookups and a range query.
 */
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    public interface IOrderedQuotesList
    {
        IEnumerable<QuoteLine> Lines { get; }

        void SetExpectedBounds(double minimalRequiredPrice, double maximalRequiredPrice, double middlePrice);

        QuoteLine GetLineAt(double price);

        /// <summary>
        /// The range runs from the higher price down to the lower one.
        /// </summary>
        IEnumerable<QuoteLine> Between(double fromHigherPrice, double toLowerPrice);

        bool TryGetLineAt(double priceLevel, out QuoteLine quoteLine);
    }
}
