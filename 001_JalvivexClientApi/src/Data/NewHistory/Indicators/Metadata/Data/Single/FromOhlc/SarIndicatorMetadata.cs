/*
 * Describes PSAR as an OHLC-input indicator drawn on its source's panel, with two keyed
 * parameters: Acceleration, built from 0, 3e+37 and 0.02, and Maximum, built from 0, 3e+37 and
 * 0.2.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromOhlc
{
    public class SarIndicatorMetadata : OhlcToSingleIndicatorMetadata
    {
        /// <summary>
        /// These public keys are the same strings that are registered in the parameter list below.
        /// </summary>
        public const string AccelerationKey = "Acceleration";
        public const string AccelerationText = "Acceleration";

        public const string MaximumKey = "Maximum";
        public const string MaximumText = "Maximum";

        public SarIndicatorMetadata()
            : base("PSAR", "Parabolic Stop and Reverse", new[] { "Other" }, new ParameterMetadataList { { AccelerationKey, AccelerationText, 0d, 3e+37, 0.02 }, { MaximumKey, MaximumText, 0d, 3e+37, 0.2 } }, DestinationPanelType.SameAsSource)
        {
        }
    }
}
