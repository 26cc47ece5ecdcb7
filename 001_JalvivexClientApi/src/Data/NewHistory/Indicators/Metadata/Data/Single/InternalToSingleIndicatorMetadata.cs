/*
 * Base for internal single-value series: the input type is Internal, the tree path and parameter
 * list are empty, and the panel and default input are Undefined, so subclasses supply only a name
 * and a description.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single
{
    public class InternalToSingleIndicatorMetadata : AnyToSingleIndicatorMetadata
    {
        protected InternalToSingleIndicatorMetadata(string displayName, string description)
            : base(displayName, description, IndicatorDataType.Internal, new string[0], new ParameterMetadata[0], DestinationPanelType.Undefined, IndicatorDefaultInputType.Undefined)
        {
        }
    }
}
