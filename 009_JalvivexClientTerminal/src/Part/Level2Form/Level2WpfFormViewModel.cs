/*
 * Gives a WPF level-2 window its title, a flag for whether level 1 is shown in static form, and
 * three column-settings lists taken from the form's settings. Applying new settings rebuilds the
 * three lists through the dispatcher provider and raises a change notice for each, so bindings
 * read the new lists. A change to only the Type setting updates just the static flag. Instances
 * are made by Create through the auto-notify proxy creator, since the constructor is protected.
 */
namespace Jalvivex.ClientTerminal.Part.Level2Form
{
	using System;
	using System.Collections.Generic;
	using System.Reactive.Linq;
	using System.Windows;
	using System.Windows.Threading;
	using Castle.Core;
	using NLog;
	using Jalvivex.ClientApi;
	using Jalvivex.ClientTerminal.CustomControl.Grid;
	using Jalvivex.ClientTerminal.Framework;
	using Jalvivex.ClientTerminal.Framework.AutoNotify;
	using Jalvivex.ClientTerminal.Framework.Hotkeys;
	using Jalvivex.ClientTerminal.Framework.Manager;
	using Jalvivex.ClientTerminal.Framework.Manager.Views.Sticky;
	using Jalvivex.ClientTerminal.Framework.Settings;
	using Jalvivex.ClientTerminal.Framework.Settings.Applier;
	using Jalvivex.ClientTerminal.Framework.Settings.Library;
	using Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting;
	using Jalvivex.ClientTerminal.Framework.Threading;
	using Jalvivex.ClientTerminal.Part.Level2Control;
	using Jalvivex.ClientTerminal.Part.SendOrderControl;
	using Jalvivex.Common.Threading.Dispatcher;
	using Jalvivex.Common.Transport.Tcp.Messages.Data;
	using Jalvivex.Common.Utils;
	using Jalvivex.Config.Reader.Impl.Inpc;
	using Strings = Jalvivex.ClientTerminal.Framework.Strings;
	
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public class Level2WpfFormViewModel : SettingsAwareNotifyPropertyChangedViewModelBase<Level2FormSettings>
	{
		#region Show fields:
		private readonly IDispatcherProvider dispatcherProvider;
	
		private Level2Type displayType;
	
		private ObservableCollectionAsyncProxy<DataGridColumnSettings> level1Settings;
		private ObservableCollectionAsyncProxy<DataGridColumnSettings> staticLevel2Settings;
		private ObservableCollectionAsyncProxy<DataGridColumnSettings> positionSettings;
		#endregion
	
		protected Level2WpfFormViewModel(
			IDispatcherProvider dispatcher)
		{
			this.dispatcherProvider = dispatcher;
		}
		
		public static Level2WpfFormViewModel Create(IDispatcherProvider dispatcher)
		{
			return AutoNotifyPropertyChangedProxyCreator.Instance.Create<Level2WpfFormViewModel>(
				dispatcher);
		}
	
		#region Implemented abstract methods
	
		protected override void ApplySettings(Level2FormSettings oldSettings, Level2FormSettings newSettings)
		{
			// The whole rebuild is handed to the dispatcher provider, so the new proxies and their
			// notices are created through the dispatcher the view is bound to.
			dispatcherProvider.RunOnDispatcher(() =>
			{
				// Any type other than Dynamic, Horizontal included, counts as static level 1.
				this.IsStaticLevel1 = newSettings.Type != Level2Type.Dynamic;
				
				// The cast expects GridSettings to be a DataGridSettings; any other type throws
				// InvalidCastException inside the dispatched action.
				var l1Columns = ((DataGridSettings)newSettings.Level1ControlSettings.GridSettings).ColumnSettings;
				// The field is replaced before the notice, so the Level1Settings getter returns
				// the new proxy's synced list when the binding re-reads it.
				this.level1Settings = new ObservableCollectionAsyncProxy<DataGridColumnSettings>(l1Columns, l1Columns, dispatcherProvider);
				this.RaisePropertyChanged(() => this.Level1Settings);
	
				var staticL2Columns = ((DataGridSettings)newSettings.StaticLevel2Settings.GridSettings).ColumnSettings;
				this.staticLevel2Settings = new ObservableCollectionAsyncProxy<DataGridColumnSettings>(staticL2Columns, staticL2Columns, dispatcherProvider);
				this.RaisePropertyChanged(() => this.StaticLevel2Settings);
	
				var positionColumns = ((DataGridSettings)newSettings.PositionRowControlSettings.GridSettings).ColumnSettings;
				this.positionSettings = new ObservableCollectionAsyncProxy<DataGridColumnSettings>(positionColumns, positionColumns, dispatcherProvider);
				this.RaisePropertyChanged(() => this.PositionSettings);
			},
			AsyncInvocationType.AsyncIfRequired, 5000);
		}
	
		protected override void OnSettingsPropertyChanged(Level2FormSettings settings, string propertyName)
		{
			// Property.NameOf turns the lambda into the name "Type", so only changes to that
			// setting update the flag and other property names are ignored.
			if (propertyName == Property.NameOf<Level2Type>(() => settings.Type))
			{
				this.IsStaticLevel1 = settings.Type != Level2Type.Dynamic;
			}
		}
		#endregion
	
		public string Title
		{
			get { return Strings.T("Level2"); }
		}
	
		/// <summary>
		/// Set only from settings: it is true unless the settings' Type is Dynamic.
		/// </summary>
		public virtual bool IsStaticLevel1 { get; protected set; }
	
		/// <summary>
		/// Changed through ChangeLevel2Control and not by the settings' Type, so it can differ from
		/// what IsStaticLevel1 reflects.
		/// </summary>
		public virtual Level2Type DisplayType
		{
			get { return displayType; }
			set
			{
				displayType = value;
			}
		}
	
		public virtual bool ShowL1InsteadOfLevel2 { get; set; }
		
		/// <summary>
		/// This is null until ApplySettings has run on the dispatcher, and after that it is the
		/// current proxy's synced list.
		/// </summary>
		public IList<DataGridColumnSettings> Level1Settings
		{
			get
			{
				return this.level1Settings != null ? this.level1Settings.SyncedCollection : null;
			}
		}
	
		public IList<DataGridColumnSettings> StaticLevel2Settings
		{
			get
			{
				return this.staticLevel2Settings != null ? this.staticLevel2Settings.SyncedCollection : null;
			}
		}
	
		public IList<DataGridColumnSettings> PositionSettings
		{
			get
			{
				return this.positionSettings != null ? this.positionSettings.SyncedCollection : null;
			}
		}
		
		public override void Dispose()
		{
			// Proxies that were never created are still null and are skipped before the base
			// dispose runs.
			this.level1Settings?.Dispose();
			this.staticLevel2Settings?.Dispose();
			this.positionSettings?.Dispose();
			
			base.Dispose();
		}
		
		public void ChangeLevel2Control(Level2Type type)
		{
			this.DisplayType = type;
		}
	}
}
