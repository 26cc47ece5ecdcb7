/*
 * Metadata base for indicators whose input is Ohlc data, with Ohlc as the default input and the
 * Internal output type set by AnyToInternalIndicatorMetadata.
 */
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple {
    public class OhlcToInternalIndicatorMetadata : AnyToInternalIndicatorMetadata {
        protected OhlcToInternalIndicatorMetadata(string displayName, string description,
            IEnumerable<TransformProviderRecord> transformProviders, string[] treePath,
            IEnumerable<ParameterMetadata> parameters)
                : base(displayName, description, IndicatorDataType.Ohlc, transformProviders, treePath,
                    parameters, IndicatorDefaultInputType.Ohlc) { }
    }
}
