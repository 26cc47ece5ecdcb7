/*
 * Base for indicators that turn one series into another: the input type is Single here and
 * AnyToSingleIndicatorMetadata sets the output to Single, while each subclass picks its default
 * input (every subclass shown picks Close).
 */
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single
{
    public class SingleToSingleIndicatorMetadata : AnyToSingleIndicatorMetadata
    {
        protected SingleToSingleIndicatorMetadata(string displayName, string description, string[] treePath, IEnumerable<ParameterMetadata> parameters, DestinationPanelType destinationPanel, IndicatorDefaultInputType defaultInput)
            : base(displayName, description, IndicatorDataType.Single, treePath, parameters, destinationPanel, defaultInput)
        {
        }
    }
}
