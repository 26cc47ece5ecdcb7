/*
 * Kinds of series; Unknown is 0, so an unset field reads as Unknown.
 */
namespace Jalvivex.ClientTerminal.Part.ChartStructureControl.Items
{
    public enum SeriesSettingsType
    {
        Unknown,

        Bars,
        Volumes,
        Indicator,
        Other
    }
}
