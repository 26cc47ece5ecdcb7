/*
 * Callback that receives a provider along with the decimal digit counts for its X and Y values.
 */
using System;

namespace Jalvivex.Common.Data.Generic.Provider;

public delegate void DecimalDigitsHandler<TX>(IDataProvider<TX> dataProvider, int xDecimalDigits, int yDecimalDigits)
    where TX : IComparable;
