/*
 * Base for metadata of indicators that produce one double per point: it fixes the output type to
 * IndicatorDataType.Single and forwards every other argument unchanged to IndicatorMetadata.
 */
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single
{
    public class AnyToSingleIndicatorMetadata : IndicatorMetadata
    {
        /// <summary>
        /// Protected, so only derived metadata classes can create an instance, even though the
        /// class is not abstract.
        /// </summary>
        protected AnyToSingleIndicatorMetadata(
            string displayName,
            string description,
            IndicatorDataType inputDataType,
            string[] treePath,
            IEnumerable<ParameterMetadata> parameters,
            DestinationPanelType destinationPanel,
            IndicatorDefaultInputType defaultInput)
            : base(displayName, description, inputDataType, IndicatorDataType.Single, treePath, parameters, destinationPanel, defaultInput)
        {
        }
    }
}
