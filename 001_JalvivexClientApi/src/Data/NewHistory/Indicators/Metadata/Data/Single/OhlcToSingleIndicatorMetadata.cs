/*
 * Base for indicators that read OHLC input and produce one value per point: it fixes the input
 * type and the default input to Ohlc, and subclasses choose the tree path, parameters and panel.
 */
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single
{
    public class OhlcToSingleIndicatorMetadata : AnyToSingleIndicatorMetadata
    {
        protected OhlcToSingleIndicatorMetadata(string displayName, string description, string[] treePath, IEnumerable<ParameterMetadata> parameters, DestinationPanelType destinationPanel)
            : base(displayName, description, IndicatorDataType.Ohlc, treePath, parameters, destinationPanel, IndicatorDefaultInputType.Ohlc)
        {
        }
    }
}
