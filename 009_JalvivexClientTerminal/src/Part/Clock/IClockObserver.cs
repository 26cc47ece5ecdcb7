namespace Jalvivex.ClientTerminal.Part.Clock
{
	/// <summary>
	/// <see cref="ClockObserver"/>
	/// </summary>
	public interface IClockObserver
	{
		/// <summary>
		/// Switches the clock to show a different time zone.
		/// </summary>
		void SwitchTimeZone();

		/// <summary>
		/// The view is about to be shown to the user. Any non-blocking initialization which does not use
		/// View Model Chain is welcome.
		/// </summary>
		void HandleViewLoaded();
	}
}
