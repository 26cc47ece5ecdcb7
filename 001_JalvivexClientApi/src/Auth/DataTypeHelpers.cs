/*
 * Maps the data type codes found after the colon in server capability strings to DataType values,
 * ignoring case: C is Chart, L1 is Level1, L2 is Level2 and S is Symbols.
 */
using System;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Auth
{
    public static class DataTypeHelpers
    {
        public static bool TryGetType(string value, out DataType result)
        {
            if ("C".Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = DataType.Chart;
                return true;
            }

            if ("L1".Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = DataType.Level1;
                return true;
            }

            if ("L2".Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = DataType.Level2;
                return true;
            }

            if ("S".Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = DataType.Symbols;
                return true;
            }
            // For an unmatched code the out value is still set to Chart, so callers must check the
            // return value before using it.
            result = DataType.Chart;
            return false;
        }
    }
}
