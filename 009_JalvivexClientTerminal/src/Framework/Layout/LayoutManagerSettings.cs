/*
 * Stores LayoutManager's layout settings as two parts: a backend with raw values and a frontend
 * that falls back to a parent for values not set locally. Each backend value has a HasValue flag
 * that marks it as set on this level. The frontend's FirstStart uses the flag to choose between
 * the backend and the parent. Its two lists are wrapped in SettingsBindingListCollectionWrapper
 * objects that are given the flag accessors, and they are linked to the parent's lists when Parent
 * is assigned. The installer builds a fresh backend for the "LayoutManager" persist id.
 * WindowListItem is one saved window entry.
 */
using System;
using System.Collections.Generic;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Framework.Layout
{
	[FrontendSettingsType(typeof(LayoutManagerSettings))]
	public class LayoutManagerSettingsBackend : AbstractSettingsBackend, ILayoutManagerSettingsBackend
	{
		/// <summary>
		/// A new backend counts as a first start until SetDefaultLayout sets this to false.
		/// </summary>
		protected bool firstStart = true;
		protected List<WindowListItem> openWindows = new List<WindowListItem>();
		protected List<WindowListItem> blockedWindows = new List<WindowListItem>();

		public bool FirstStart
		{
			get { return firstStart; }
			set { firstStart = value; }
		}

		/// <summary>
		/// The frontend reads FirstStart from the backend only when this flag is true; otherwise it
		/// asks the parent.
		/// </summary>
		public bool FirstStartHasValue { get; set; }

		public List<WindowListItem> OpenWindows
		{
			get { return openWindows; }
			set { openWindows = value; }
		}

		public bool OpenWindowsHasValue { get; set; }

		public List<WindowListItem> BlockedWindows
		{
			get { return blockedWindows; }
			set { blockedWindows = value; }
		}

		public bool BlockedWindowsHasValue { get; set; }
	}

	/// <summary>
	/// The class is abstract, so it is only created through a subclass or proxy. Its constructor
	/// still takes the backend it reads and writes.
	/// </summary>
	[Interceptor(typeof(InpcRollbackInterceptor))]
	public abstract class LayoutManagerSettings : AbstractSettings, ILayoutManagerSettingsFrontend
	{
		private readonly LayoutManagerSettingsBackend backend;
		private ILayoutManagerSettingsFrontend parent;
		private SettingsBindingListCollectionWrapper<WindowListItem> openWindows;
		private SettingsBindingListCollectionWrapper<WindowListItem> blockedWindows;

		public LayoutManagerSettings(LayoutManagerSettingsBackend backend)
			: base(backend)
		{
			this.backend = backend;
			// The wrappers exist only when the backend lists are non-null; otherwise OpenWindows
			// and BlockedWindows return null and the Parent setter skips them.
			if (backend.OpenWindows != null)
				openWindows = new SettingsBindingListCollectionWrapper<WindowListItem>(backend.OpenWindows, () => backend.OpenWindowsHasValue, b => backend.OpenWindowsHasValue = b, this);
			if (backend.BlockedWindows != null)
				blockedWindows = new SettingsBindingListCollectionWrapper<WindowListItem>(backend.BlockedWindows, () => backend.BlockedWindowsHasValue, b => backend.BlockedWindowsHasValue = b, this);
		}

		public override ISettings Parent
		{
			get { return base.Parent; }
			set
			{
				// Any other type, and null too, throws before anything changes. This means the
				// parent cannot be cleared through this setter.
				if (!(value is ILayoutManagerSettingsFrontend))
					throw new InvalidOperationException("Parent for " + GetType().Name + " must implement ILayoutManagerSettingsFrontend interface.");
				base.Parent = value;
				parent = value as ILayoutManagerSettingsFrontend;
				// Each wrapper is given the parent's matching list as its own parent.
				if (openWindows != null)
					openWindows.Parent = parent.OpenWindows;
				if (blockedWindows != null)
					blockedWindows.Parent = parent.BlockedWindows;
			}
		}

		public virtual bool FirstStart
		{
			// For example, with the flag false and no parent this gives true; with the flag false
			// and a parent whose FirstStart is false it gives false; with the flag true it gives
			// the backend's value.
			get { return backend.FirstStartHasValue ? backend.FirstStart : parent == null || parent.FirstStart; }
			set
			{
				backend.FirstStart = value;
				// Any write marks the value as local, even when it equals the parent's value.
				backend.FirstStartHasValue = true;
			}
		}

		public virtual ISettingsBindingList<WindowListItem> OpenWindows
		{
			get { return openWindows; }
		}

		public virtual ISettingsBindingList<WindowListItem> BlockedWindows
		{
			get { return blockedWindows; }
		}
	}

	public class LayoutManagerSettingsInstaller : ISettingsInstaller
	{
		public ISettings GetHardcodedDefaults(string persistId, Type windowType)
		{
			// Defaults are built only for the layout manager's persist id; any other id gets null.
			if (persistId == LayoutManager.LayoutManagerPersistId)
			{
				return new LayoutManagerSettingsBackend
				{
					PersistId = persistId,
				}.WrapBackend();
			}
			return null;
		}
	}

	public class WindowListItem : SettingsBindingListMemberBase, IWindowListItem
	{
		protected Type presenterType;
		protected Dictionary<string, object> parameters;
		protected string settingsPersistId;
		protected string settingsCategoryId;
		/// <summary>
		/// LayoutManager appends new entries with Visible true and, at restore, drops
		/// single-instance entries whose Visible is false.
		/// </summary>
		protected bool visible = true;

		public virtual Type PresenterType
		{
			get { return presenterType; }
			set
			{
				presenterType = value; NotifyPropertyChanged(() => PresenterType);
			}
		}

		public virtual Dictionary<string/*Name*/, object/*Value*/> Parameters
		{
			get { return parameters; }
			set
			{
				// The setter stores the dictionary reference it is given and raises
				// PropertyChanged, and LayoutManager passes the window's own Parameters dictionary
				// here.
				parameters = value; NotifyPropertyChanged(() => Parameters);
			}
		}

		public virtual string SettingsPersistId
		{
			get { return settingsPersistId; }
			set
			{
				settingsPersistId = value; NotifyPropertyChanged(() => SettingsPersistId);
			}
		}

		public virtual string SettingsCategoryId
		{
			get { return settingsCategoryId; }
			set
			{
				settingsCategoryId = value; NotifyPropertyChanged(() => SettingsCategoryId);
			}
		}

		public virtual bool Visible
		{
			get { return visible; }
			set
			{
				visible = value; NotifyPropertyChanged(() => Visible);
			}
		}
	}
}
