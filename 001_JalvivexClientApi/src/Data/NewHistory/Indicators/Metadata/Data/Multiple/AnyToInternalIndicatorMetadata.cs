/*
 * Metadata base that fixes the output data type to Internal and passes input type, providers, tree
 * path, parameters and default input to IndicatorMetadata unchanged; its protected constructor
 * leaves creation to subclasses.
 */
using System.Collections;
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple {
    public class AnyToInternalIndicatorMetadata : IndicatorMetadata {
        protected AnyToInternalIndicatorMetadata(string displayName, string description, IndicatorDataType inputDataType,
            System.Collections.Generic.IEnumerable<TransformProviderRecord> transformProviders, string[] treePath,
            System.Collections.Generic.IEnumerable<ParameterMetadata> parameters,
            IndicatorDefaultInputType defaultInput) : base(displayName, description, inputDataType,
            IndicatorDataType.Internal, transformProviders, treePath, parameters, defaultInput) { }
    }
}
