/*
 * Plain persisted storage for the Time & Sales form's settings. Each value is paired with a
 * HasValue flag, which the frontend reads to choose between this value and its parent's.
 */
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.TimeSalesControl;

namespace Jalvivex.ClientTerminal.Part.TimeSalesForm
{
	[FrontendSettingsType(typeof(TimeSalesFormSettings))]
	public class TimeSalesFormSettingsBackend : LinkableWindowPresenterSettingsBackend, ITimeSalesFormSettingsBackend
	{
		#region ITimeSalesFormSettings

		protected bool useFilter;
		protected long sizeFilter;
			
		protected LinkInfoWrapper linkInfo = (LinkInfoWrapper)Framework.Linkage.Data.LinkInfo.Empty;

		public LinkInfoWrapper LinkInfo { get { return linkInfo; } set { linkInfo = value; } }
		/// <summary>
		/// False means LinkInfo holds only its initial default, and the frontend asks its parent
		/// instead.
		/// </summary>
		public bool LinkInfoHasValue { get; set; }

		public bool UseFilter { get { return useFilter; } set { useFilter = value; } }
		public bool UseFilterHasValue { get; set; }

		public long SizeFilter { get { return sizeFilter; } set { sizeFilter = value; } }
		public bool SizeFilterHasValue { get; set; }

		/// <summary>
		/// Created eagerly, so a frontend built from a fresh backend finds a concrete display
		/// backend to proxy.
		/// </summary>
		protected ITimeSalesControlSettingsBackend displaySettings = new TimeSalesControlSettingsBackend();
		public ITimeSalesControlSettingsBackend DisplaySettings { get { return displaySettings; } set { displaySettings = value; } }

		#endregion
	}
}
