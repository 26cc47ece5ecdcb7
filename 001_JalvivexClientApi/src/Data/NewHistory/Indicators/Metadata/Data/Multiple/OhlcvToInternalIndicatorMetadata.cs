/*
 * Metadata base for indicators whose input is Ohlcv data, with Ohlcv as the default input and the
 * Internal output type set by AnyToInternalIndicatorMetadata.
 */
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple {
    public class OhlcvToInternalIndicatorMetadata : AnyToInternalIndicatorMetadata {
        protected OhlcvToInternalIndicatorMetadata(string displayName, string description,
            IEnumerable<TransformProviderRecord> transformProviders, string[] treePath, 
            IEnumerable<ParameterMetadata> parameters)
                : base(displayName, description, IndicatorDataType.Ohlcv, transformProviders, treePath,
                    parameters, IndicatorDefaultInputType.Ohlcv) { }
    }
}
