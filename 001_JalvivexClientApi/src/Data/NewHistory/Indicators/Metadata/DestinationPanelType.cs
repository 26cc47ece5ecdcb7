/*
 * Where a transform's output is drawn: on the source chart, in a separate panel or with the
 * previous transformer.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata
{
    public enum DestinationPanelType
    {
        Undefined,
        SameAsSource,
        SeparatePanel,
        SameAsPreviousTransformer
    }
}
