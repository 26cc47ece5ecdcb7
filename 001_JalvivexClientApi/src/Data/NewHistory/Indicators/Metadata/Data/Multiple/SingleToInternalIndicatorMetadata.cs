/*
 * Metadata base for indicators that take Single input data, with the Internal output type set by
 * AnyToInternalIndicatorMetadata and a default input chosen by each subclass.
 */
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple {
    public class SingleToInternalIndicatorMetadata : AnyToInternalIndicatorMetadata {
        protected SingleToInternalIndicatorMetadata(string displayName, string description,
            IEnumerable<TransformProviderRecord> transformProviders, string[] treePath,
            IEnumerable<ParameterMetadata> parameters, IndicatorDefaultInputType defaultInput)
                : base(displayName, description, IndicatorDataType.Single, transformProviders, treePath,
                    parameters, defaultInput) { }
    }
}
