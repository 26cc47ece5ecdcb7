/*
 * Applies settings to a target. The generic form re-declares Settings with new and adds an
 * ApplySettings overload that takes the concrete settings type.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Applier {
    public interface ISettingsApplier {
        ISettings Settings { get; }
        void ApplySettings(ISettings settings);
    }

    public interface ISettingsApplier<TSettings> : ISettingsApplier where TSettings : ISettings {
        new TSettings Settings { get; }
        void ApplySettings(TSettings settings);
    }
}
