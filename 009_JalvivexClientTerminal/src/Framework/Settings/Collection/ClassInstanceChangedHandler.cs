namespace Jalvivex.ClientTerminal.Framework.Settings.Collection {
	/// <summary>
	/// Types of functions that get called when a single item in an ISettingsBindingList has changed.
	/// </summary>
	public delegate void ClassInstanceChangedHandler<T>(object sender, InstanceChangedEventArgs<T> args) where T : class, ISettingsBackend;
}
