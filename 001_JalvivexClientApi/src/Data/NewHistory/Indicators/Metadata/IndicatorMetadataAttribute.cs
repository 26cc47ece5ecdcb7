/*
 * Class-level attribute that links a type to its IndicatorMetadata subclass; the constructor
 * rejects a null type and any type that is not IndicatorMetadata or derived from it.
 */
using System;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata
{
    [AttributeUsage(AttributeTargets.Class)]
    public class IndicatorMetadataAttribute : Attribute
    {
        private readonly Type indicatorMetadataType;

        public IndicatorMetadataAttribute(Type indicatorMetadataType)
        {
            if (indicatorMetadataType == null)
            {
                throw new ArgumentNullException("indicatorMetadataType");
            }
            // typeof(MacdHistogramMetadata) passes, since it derives from IndicatorMetadata;
            // typeof(string) throws when the attribute is read through reflection.
            if (!typeof(IndicatorMetadata).IsAssignableFrom(indicatorMetadataType))
            {
                throw new ArgumentException("Supplied type " + indicatorMetadataType.Name + " should be assignable from " + typeof(IndicatorMetadata).Name, "indicatorMetadataType");
            }
            this.indicatorMetadataType = indicatorMetadataType;
        }

        public Type IndicatorMetadataType { get { return indicatorMetadataType; } }
    }
}
