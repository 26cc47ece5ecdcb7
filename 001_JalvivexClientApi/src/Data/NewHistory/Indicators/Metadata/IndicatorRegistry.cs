/*
 * Builds the indicator type list once, during static initialization: it scans only the assembly
 * that defines IndicatorDataProvider<,,,,> and keeps each type that the helper finds assignable to
 * that open generic and that IndicatorMetadata.HasMetadata accepts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata
{
    public static class IndicatorRegistry
    {
        private static readonly Type indicatorType = typeof(IndicatorDataProvider<,,,,>);

        /// <summary>
        /// Must stay below indicatorType, because static initializers run in text order and
        /// GetIndicatorTypesImpl reads indicatorType.
        /// </summary>
        private static readonly ReadOnlyCollection<Type> indicatorTypes = new ReadOnlyCollection<Type>(GetIndicatorTypesImpl());

        private static IList<Type> GetIndicatorTypesImpl()
        {
            var assembly = indicatorType.Assembly;
            var types = assembly.GetTypes();
            // 1000 is only the starting capacity, and the list grows past it.
            IList<Type> result = new List<Type>(1000);
            foreach (var type in types)
            {
                if (!type.IsAssignableToGenericType(indicatorType))
                {
                    continue;
                }
                if (!IndicatorMetadata.HasMetadata(type))
                {
                    continue;
                }
                result.Add(type);
            }
            return result;
        }

        public static ReadOnlyCollection<Type> IndicatorTypes { get { return indicatorTypes; } }
    }
}
