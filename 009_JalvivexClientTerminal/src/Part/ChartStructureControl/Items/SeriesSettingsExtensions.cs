/*
 * Extension helpers over series settings. They fetch indicator metadata, walk an indicator chain
 * back to the series that supplies its raw input, sort settings into a SeriesSettingsType, and
 * test whether one series is an ancestor of another. Comparisons between settings go through
 * SeriesSettingsEquitable wrappers.
 */
using System;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Volumes;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using JetBrains.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl.Items
{
    public static class SeriesSettingsExtensions
    {

        [NotNull]
        public static IndicatorMetadata GetIndicatorMetadata([NotNull] this IIndicatorSeriesSettings settings)
        {
            return IndicatorMetadata.GetMetadata(settings.IndicatorType);
        }

        /// <summary>
        /// Returns null for settings that are not an indicator, where GetIndicatorMetadata would
        /// need an indicator.
        /// </summary>
        [CanBeNull]
        public static IndicatorMetadata GetIndicatorMetadataOrNull([NotNull] this ISeriesSettings settings)
        {
            return settings is IIndicatorSeriesSettings == false
                ? null
                : IndicatorMetadata.GetMetadata(((IIndicatorSeriesSettings) settings).IndicatorType);
        }

        /// <summary>
        /// An indicator whose metadata says its input is Internal is followed up to its parent,
        /// recursively. Example: an Internal-input indicator whose parent is an Ohlc-input
        /// indicator returns that parent. Settings that are not an indicator are returned
        /// unchanged.
        /// </summary>
        [NotNull]
        public static ISeriesSettings GetSourceSettings([NotNull] this ISeriesSettings settings)
        {
            var indicatorSettings = settings as IIndicatorSeriesSettings;
            if (indicatorSettings == null) return settings;

            var metadata = GetIndicatorMetadata(indicatorSettings);

            switch (metadata.InputDataType)
            {
                case IndicatorDataType.Ohlc:
                case IndicatorDataType.Ohlcv:
                case IndicatorDataType.Single:
                    return settings;

                case IndicatorDataType.Internal:
                    return GetSourceSettings(indicatorSettings.ParentSettings);

                // Unknown means the metadata's input type was never set. A value outside the enum
                // also throws, through the default branch.
                case IndicatorDataType.Unknown:
                    throw new InvalidOperationException("metadata.InputDataType is not initialized.");

                default:
                    throw new InvalidOperationException($"metadata.InputDataType value {metadata.InputDataType} is not valid.");
            }
        }

        /// <summary>
        /// The checks run in this order, and VWAP parent settings are grouped with indicators. Any
        /// type not matched here becomes Other.
        /// </summary>
        public static SeriesSettingsType GetSettingsType([NotNull] this ISeriesSettings seriesSettings)
        {
            if (seriesSettings is IBarsSeriesSettings)
            {
                return SeriesSettingsType.Bars;
            }

            if (seriesSettings is IVolumesSeriesSettings)
            {
                return SeriesSettingsType.Volumes;
            }

            if (seriesSettings is IIndicatorSeriesSettings || seriesSettings is IVwapParentSeriesSettings)
            {
                return SeriesSettingsType.Indicator;
            }

            return SeriesSettingsType.Other;
        }

        /// <summary>
        /// Climbs from maybeChild through ParentSettings and returns true as soon as some ancestor
        /// equals maybeParent. The climb stops with false when it reaches settings that are not an
        /// indicator.
        /// </summary>
        public static bool IsParent([NotNull] this ISeriesSettings maybeParent, [NotNull] ISeriesSettings maybeChild)
        {
            var indicator = maybeChild as IIndicatorSeriesSettings;
            if (indicator == null) return false;

            return SeriesSettingsEquals(indicator.ParentSettings, maybeParent) || IsParent(maybeParent, indicator.ParentSettings);
        }

        /// <summary>
        /// Wraps both sides and uses SeriesSettingsEquitable's == operator, so the result follows
        /// that type's equality rules.
        /// </summary>
        public static bool SeriesSettingsEquals(ISeriesSettings left, ISeriesSettings right)
        {
            var leftEquitable = new SeriesSettingsEquitable(left);
            var rightEquitable = new SeriesSettingsEquitable(right);
            return leftEquitable == rightEquitable;
        }
    }
}
