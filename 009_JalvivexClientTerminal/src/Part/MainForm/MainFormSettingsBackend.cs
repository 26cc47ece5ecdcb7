using Jalvivex.Common.Prs;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.ClientTerminal.Framework.Appearance;
using Jalvivex.ClientTerminal.Backup;
using Jalvivex.ClientTerminal.Framework.Execution.Ordering;
using Jalvivex.ClientTerminal.Framework.Layout;
using Jalvivex.ClientTerminal.Framework.MessageBoxIndicator;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Tables;
using Jalvivex.ClientTerminal.Framework.Tables.Definitions;
using Jalvivex.ClientTerminal.Part.Fills;
using Jalvivex.ClientTerminal.Part.Log;
using Jalvivex.ClientTerminal.Part.MainForm.ArrangeFixButton;
using Jalvivex.ClientTerminal.Part.MainForm.SplitLayouts;
using Jalvivex.ClientTerminal.Part.MainForm.ThrottlingIndicator;
using Jalvivex.ClientTerminal.Part.MainForm.TimeAndPpTable;
using Jalvivex.ClientTerminal.Part.MainForm.TrafficLight;
using Jalvivex.ClientTerminal.Part.MainForm.WorkspaceBars;
using Jalvivex.ClientTerminal.Part.Orders;
using Jalvivex.ClientTerminal.Part.ProgressBar;
using Jalvivex.ClientTerminal.Part.SendOrderControl;
using Jalvivex.Common.Transport.Tcp.Messages.ExecutionSettings;
using Jalvivex.ClientTerminal.Framework.Linkage.Crosslink.Updates;
using Jalvivex.ClientTerminal.Backup.Linkage;
using Jalvivex.ClientTerminal.Common.Interop.HostOpenTerminals.Updates;
using Jalvivex.ClientTerminal.Framework.AutoUpdates;
using Jalvivex.ClientTerminal.Framework.ColorThemes;
using Jalvivex.ClientTerminal.Framework.Common.Formatting;
using Jalvivex.ClientTerminal.Framework.FileHelpers;
using Jalvivex.ClientTerminal.Framework.Linkage.Connection;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Linkage.Events;
using Jalvivex.ClientTerminal.Framework.Linkage.Garbage;
using Jalvivex.ClientTerminal.Framework.Linkage.History;
using Jalvivex.ClientTerminal.Framework.Linkage.Linkables.DynamicLink;
using Jalvivex.ClientTerminal.Framework.Linkage.Quotes;
using Jalvivex.ClientTerminal.Framework.MemoryUsageIndicator;
using Jalvivex.ClientTerminal.Framework.ServerAccessibilityIndicator;
using Jalvivex.ClientTerminal.Framework.Sound;
using Jalvivex.ClientTerminal.Framework.Tables.ColumnFilter;
using Jalvivex.ClientTerminal.Framework.Tables.GroupByBox;
using Jalvivex.ClientTerminal.Part.MainControl;
using Jalvivex.ClientTerminal.Part.MainForm.ConnectionStateIndicator;
using Jalvivex.ClientTerminal.Part.MainForm.MenuFiles;
using Jalvivex.ClientTerminal.Part.MainForm.TopToolbarPanel;
using Jalvivex.ClientTerminal.Scripting.Summary;
using Rectangle=System.Drawing.Rectangle;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
	/// <summary>
	/// This is the stored backend of the main window settings. The attribute pairs it with the
	/// MainFormSettings frontend type.
	/// </summary>
	[FrontendSettingsType(typeof(MainFormSettings))]
	public class MainFormSettingsBackend : WindowPresenterSettingsBackend, IMainFormSettingsBackend
	{
		#region признак свернутости окна

		protected bool isCollapsed;

		/// <summary>
		/// This holds whether the window is collapsed. The setter does not touch
		/// IsCollapsedHasValue, so that flag must be set separately.
		/// </summary>
		public bool IsCollapsed
		{
			get { return isCollapsed; }
			set { isCollapsed = value; }
		}

		/// <summary>
		/// This flag tells an unset collapsed state apart from a stored false.
		/// </summary>
		public bool IsCollapsedHasValue { get; set; }

		protected double expandedHeight;

		/// <summary>
		/// This is the height to restore when the window is expanded again. ExpandedHeightHasValue
		/// tells a stored 0 apart from no value.
		/// </summary>
		public double ExpandedHeight
		{
			get { return expandedHeight; }
			set { expandedHeight = value; }
		}

		public bool ExpandedHeightHasValue { get; set; }

		#endregion
	}
}
