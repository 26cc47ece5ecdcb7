/*
 * Turns OrderCommandParameters into column text and sort keys for a list of order hotkey commands.
 * SetUpPropertyCollection registers seven columns by key, and GetPropertyDisplay and
 * GetPropertySortValue switch on the same keys, so a new key needs matching cases in all three
 * places. Both methods apply the same rule for which order types have a limit or stop price, and
 * return null where a price does not apply. The quantity and price columns sort by private
 * comparable structs, which compare their fields in a fixed order rather than by the displayed
 * text.
 */
using System;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public class OrderCommandParametersDisplay : AbstractCommandParametersDisplay<OrderCommandParameters>
    {
        /// <summary>
        /// Sort key for the quantity column. It compares source, then fixed count, then unit, then
        /// display quantity, moving on only while the earlier fields are equal. Example: two keys
        /// with the same source, fixed counts 100 and 200 and the same unit order 100 first,
        /// without looking at the display quantity.
        /// </summary>
        private struct QuantityComparable : IComparable
        {
            private readonly QuantitySource source;
            private readonly long fixedCount;
            private readonly QuantityUnit unit;
            private readonly long display;

            public QuantityComparable(QuantitySource source, long fixedCount, QuantityUnit unit, long display)
            {
                this.source = source;
                this.fixedCount = fixedCount;
                this.unit = unit;
                this.display = display;
            }

            public int CompareTo(object obj)
            {
                // A null argument ranks this key higher, so nulls sort first in ascending order.
                if (obj == null)
                {
                    return 1;
                }

                // Any other type throws InvalidOperationException, so the quantity column must
                // supply only this struct or null.
                if (!(obj is QuantityComparable))
                {
                    throw new InvalidOperationException("You may compare QuantityComparable only to QuantityComparable.");
                }

                QuantityComparable o = (QuantityComparable)obj;

                var comparison = source.CompareTo(o.source);
                if (comparison == 0)
                {
                    comparison = fixedCount.CompareTo(o.fixedCount);
                }
                if (comparison == 0)
                {
                    comparison = unit.CompareTo(o.unit);
                }
                if (comparison == 0)
                {
                    comparison = display.CompareTo(o.display);
                }

                return comparison;
            }
        }

        /// <summary>
        /// Sort key for the price columns: orders by price source, then by increment.
        /// double.CompareTo puts NaN below every number, so a NaN increment sorts first within its
        /// source.
        /// </summary>
        private struct PriceComparable : IComparable
        {
            private readonly PriceSource source;
            private readonly double increment;

            public PriceComparable(PriceSource source, double increment)
            {
                this.source = source;
                this.increment = increment;
            }

            public int CompareTo(object obj)
            {
                if (obj == null)
                {
                    return 1;
                }

                if (!(obj is PriceComparable))
                {
                    throw new InvalidOperationException("You may compare PriceComparable only to PriceComparable.");
                }

                PriceComparable o = (PriceComparable)obj;

                var comparison = source.CompareTo(o.source);
                if (comparison == 0)
                {
                    comparison = increment.CompareTo(o.increment);
                }

                return comparison;
            }
        }

        public override void SetUpPropertyCollection(IParametersPropertyCollection collection)
        {
            // The first argument of each AddProperty is the key later passed to GetPropertyDisplay
            // and GetPropertySortValue; the second is the translated header text.
            collection
                .AddProperty("Mode", Strings.T("Mode"), false)
                .AddProperty("Side", Strings.T("Side"), false)
                .AddProperty("Type", Strings.T("Type"), false)
                .AddProperty("Quantity", Strings.T("Qty"), false)
                .AddProperty("Price", Strings.T("Price"), false)
                .AddProperty("StopPrice", Strings.T("Stop price"), false)
                .AddProperty("Destination", Strings.T("Destination"), false);
        }

        protected override string GetPropertyDisplay(OrderCommandParameters parameters, string propertyName)
        {
            switch (propertyName)
            {
                case "Mode":
                    return DisplayNameHelper.GetEnumValueDisplayName(parameters.Mode);

                case "Side":
                    return DisplayNameHelper.GetEnumValueDisplayName(parameters.Side);

                case "Type":
                    return DisplayNameHelper.GetEnumValueDisplayName(parameters.OrderType);

                case "Quantity":
                    // Default and Current show only their display name; any other source formats
                    // the fixed amounts.
                    if (parameters.QuantitySource == QuantitySource.Default || parameters.QuantitySource == QuantitySource.Current)
                    {
                        return DisplayNameHelper.GetEnumValueDisplayName(parameters.QuantitySource);
                    }
                    else
                    {
                        // Example: FixedQuantity 200, FixedDisplayQuantity 100 and a non-Lots unit
                        // give "200 shares (100 shares)"; FixedQuantity 1 with an equal display
                        // quantity gives "1 share". The plural s is added only for amounts above
                        // 1.
                        string qty = parameters.FixedQuantity + " " + (parameters.QuantityUnit == QuantityUnit.Lots ? "lot" : "share") + (parameters.FixedQuantity > 1 ? "s" : "");
                        if (parameters.FixedDisplayQuantity != parameters.FixedQuantity)
                        {
                            qty += " (" + parameters.FixedDisplayQuantity + " " + (parameters.QuantityUnit == QuantityUnit.Lots ? "lot" : "share") + (parameters.FixedDisplayQuantity > 1 ? "s" : "") + ")";
                        }
                        return qty;
                    }

                case "Price":
                case "StopPrice":
                    // The keys are "Price" and "StopPrice", so the first letter alone separates
                    // the limit price from the stop price.
                    var limitPrice = propertyName[0] == 'P';
                    var source = limitPrice ? parameters.LimitPriceSource : parameters.StopPriceSource;
                    var increment = limitPrice ? parameters.LimitPriceIncrement : parameters.StopPriceIncrement;
                    // Market, MarketOnClose and MarketOnOpen have no price at all, the three limit
                    // types have no stop price, and Stop has no limit price. Any other order type
                    // shows both columns.
                    if (parameters.OrderType == OrderCommandType.Market
                        || parameters.OrderType == OrderCommandType.MarketOnClose
                        || parameters.OrderType == OrderCommandType.MarketOnOpen
                        || (parameters.OrderType == OrderCommandType.Limit && !limitPrice)
                        || (parameters.OrderType == OrderCommandType.LimitOnClose && !limitPrice)
                        || (parameters.OrderType == OrderCommandType.LimitOnOpen && !limitPrice)
                        || (parameters.OrderType == OrderCommandType.Stop && limitPrice))
                    {
                        return null;
                    }
                    else
                    {
                        var disp = DisplayNameHelper.GetEnumValueDisplayName(source);
                        // A Current source shows just its name, and the increment is ignored.
                        if (source == PriceSource.Current)
                        {
                            return disp;
                        }
                        // Increments within 1e-8 of zero count as zero, so rounding noise adds no
                        // suffix. Example: -0.05 appends "-0.05", 0.25 appends "+0.25" and
                        // 0.000000001 appends nothing; the number uses the current culture's
                        // format.
                        if (increment > 0.00000001 || increment < -0.00000001)
                        {
                            disp += (increment < 0 ? "-" : "+") + Math.Abs(increment);
                        }
                        return disp;
                    }

                case "Destination":
                    if (parameters.DestinationSource == DestinationSource.Current)
                    {
                        return DisplayNameHelper.GetEnumValueDisplayName(parameters.DestinationSource);
                    }
                    // May be null if no fixed destination was stored.
                    return parameters.FixedDestination;

                default:
                    return null;
            }
        }

        protected override object GetPropertySortValue(OrderCommandParameters parameters, string propertyName)
        {
            switch (propertyName)
            {
                case "Mode":
                    // Enum values are returned boxed and compare by their underlying numeric
                    // value, not by display name.
                    return parameters.Mode;

                case "Side":
                    return parameters.Side;

                case "Type":
                    return parameters.OrderType;

                case "Quantity":
                    // All four quantity fields go into the key even when the source is Default or
                    // Current, so rows with the same source still order by their stored fixed
                    // values.
                    return new QuantityComparable(parameters.QuantitySource, parameters.FixedQuantity, parameters.QuantityUnit, parameters.FixedDisplayQuantity);

                case "Price":
                case "StopPrice":
                    {
                        var limitPrice = propertyName[0] == 'P';
                        var source = limitPrice ? parameters.LimitPriceSource : parameters.StopPriceSource;
                        var increment = limitPrice ? parameters.LimitPriceIncrement : parameters.StopPriceIncrement;
                        // Same applicability rule as in GetPropertyDisplay. The two lists must
                        // stay in step so that a blank cell has no sort key.
                        if (parameters.OrderType == OrderCommandType.Market
                            || parameters.OrderType == OrderCommandType.MarketOnClose
                            || parameters.OrderType == OrderCommandType.MarketOnOpen
                            || (parameters.OrderType == OrderCommandType.Limit && !limitPrice)
                            || (parameters.OrderType == OrderCommandType.LimitOnClose && !limitPrice)
                            || (parameters.OrderType == OrderCommandType.LimitOnOpen && !limitPrice)
                            || (parameters.OrderType == OrderCommandType.Stop && limitPrice))
                        {
                            return null;
                        }
                        else
                        {
                            return new PriceComparable(source, increment);
                        }
                    }

                case "Destination":
                    // Current rows sort under the empty string, which orders before any non-empty
                    // fixed destination.
                    return parameters.DestinationSource == DestinationSource.Current ? "" : parameters.FixedDestination;

                default:
                    return null;
            }
        }
    }
}
