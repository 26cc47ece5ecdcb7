namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
	/// <summary>
	/// Link from the common row view to its model chain.
	/// </summary>
	public interface ICommonRowControlObserver
	{
		/// <summary>
		/// The view is about to be shown to the user. Any non-blocking initialization which does not use
		/// View Model Chain is welcome.
		/// </summary>
		void HandleLoaded();
	}
}
