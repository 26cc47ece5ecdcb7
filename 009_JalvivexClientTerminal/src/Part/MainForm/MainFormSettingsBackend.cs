/*
 * Holds the main form's stored settings on top of the common window settings. It adds a collapsed
 * flag and the height to use when the window is expanded. Each value is paired with a separate
 * HasValue flag, which its setter does not change.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.ClientTerminal.Framework.Layout;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Rectangle=System.Drawing.Rectangle;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
	[FrontendSettingsType(typeof(MainFormSettings))]
	public class MainFormSettingsBackend : WindowPresenterSettingsBackend, IMainFormSettingsBackend
	{
		#region признак свернутости окна

		protected bool isCollapsed;

		public bool IsCollapsed
		{
			get { return isCollapsed; }
			set { isCollapsed = value; }
		}

		/// <summary>
		/// Set independently of IsCollapsed, so a false IsCollapsed can be told apart from a value
		/// that was never stored.
		/// </summary>
		public bool IsCollapsedHasValue { get; set; }

		protected double expandedHeight;

		public double ExpandedHeight
		{
			get { return expandedHeight; }
			set { expandedHeight = value; }
		}

		/// <summary>
		/// Like IsCollapsedHasValue, this is not touched by the ExpandedHeight setter and must be
		/// set on its own.
		/// </summary>
		public bool ExpandedHeightHasValue { get; set; }

		#endregion
	}
}
