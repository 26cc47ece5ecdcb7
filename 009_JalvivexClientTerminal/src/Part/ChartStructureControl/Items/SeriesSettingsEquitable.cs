using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl.Items
{
    /// <summary>
    /// Series settings compared as the series they describe: the same object, or a copy of it of
    /// the same type under the same persist id.
    /// </summary>
    public class SeriesSettingsEquitable : AutoNotifyBaseClass
    {
        public SeriesSettingsEquitable(ISeriesSettings settings)
        {
            Settings = settings;
        }

        public ISeriesSettings Settings { get; }

        public override bool Equals(object obj)
        {
            var other = (obj as SeriesSettingsEquitable)?.Settings;
            return ReferenceEquals(Settings, other) || (Settings != null && other != null && Settings.GetType() == other.GetType()
                && Settings.PersistId != null && Settings.PersistId == other.PersistId);
        }

        public override int GetHashCode() => Settings?.PersistId?.GetHashCode() ?? Settings?.GetHashCode() ?? 0;

        public static bool operator ==(SeriesSettingsEquitable left, SeriesSettingsEquitable right) => Equals(left, right);

        public static bool operator !=(SeriesSettingsEquitable left, SeriesSettingsEquitable right) => !Equals(left, right);
    }
}
