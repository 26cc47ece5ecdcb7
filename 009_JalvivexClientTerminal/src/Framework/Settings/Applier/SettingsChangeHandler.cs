namespace Jalvivex.ClientTerminal.Framework.Settings.Applier {
    /// <summary>
    /// Types of functions that get called when a frontend setting objects has changed.
    /// </summary>
    public delegate void SettingsChangeHandler<in TSettings>(TSettings oldSettings, TSettings newSettings) where TSettings : ISettings;

    /// <summary>
    /// Types of functions that get called when a frontend setting objects' property has been set or reset.
    /// </summary>
    public delegate void SettingsPropertyChangedHandler<in TSettings>(TSettings settings, string propertyName) where TSettings: ISettings;

    /// <summary>
    /// Types of functions that get called when a frontend setting objects gets removed (e.g. when a form gets closed or a context is removed).
    /// </summary>
    public delegate void SettingsRemovalHandler<in TSettings>(TSettings oldSettings) where TSettings : ISettings;
}
