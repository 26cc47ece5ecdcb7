/*
 * Base for indicators that read OHLCV input and produce one value per point: it fixes the input
 * type and the default input to Ohlcv, and subclasses choose the tree path, parameters and panel.
 */
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single
{
    public class OhlcvToSingleIndicatorMetadata : AnyToSingleIndicatorMetadata
    {
        protected OhlcvToSingleIndicatorMetadata(string displayName, string description, string[] treePath, IEnumerable<ParameterMetadata> parameters, DestinationPanelType destinationPanel)
            : base(displayName, description, IndicatorDataType.Ohlcv, treePath, parameters, destinationPanel, IndicatorDefaultInputType.Ohlcv)
        {
        }
    }
}
