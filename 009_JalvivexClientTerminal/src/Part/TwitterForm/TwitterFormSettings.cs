/*
 * Pairs the persisted backend for the Twitter form with its frontend. The frontend resolves
 * LinkInfo in layers: a value set on this backend wins, then the parent frontend's, then
 * LinkInfo.Empty. Setting LinkInfo through the frontend marks the backend as overriding, and the
 * parent must itself be a Twitter form frontend.
 */
using System;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.TwitterForm
{
	[FrontendSettingsType(typeof(TwitterFormSettings))]
	public class TwitterFormSettingsBackend : LinkableWindowPresenterSettingsBackend, ITwitterFormSettingsBackend
	{
		#region ITwitterFormSettings

		protected LinkInfoWrapper linkInfo = (LinkInfoWrapper)Framework.Linkage.Data.LinkInfo.Empty;
		public LinkInfoWrapper LinkInfo { get { return this.linkInfo; } set { this.linkInfo = value; } }
		/// <summary>
		/// Stays false until LinkInfo is assigned through the frontend, so an untouched window
		/// follows its parent's link.
		/// </summary>
		public bool LinkInfoHasValue { get; set; }

		#endregion
	}

	[Interceptor(typeof (InpcRollbackInterceptor))]
	public abstract class TwitterFormSettings : LinkableWindowPresenterSettings, ITwitterFormSettingsFrontend
	{
		private readonly TwitterFormSettingsBackend backend;
		private ITwitterFormSettingsFrontend parent;

		public TwitterFormSettings(TwitterFormSettingsBackend backend) : base(backend)
		{
			this.backend = backend;
		}

		public override ISettings Parent
		{
			get { return base.Parent; }
			set
			{
				// A parent of another type throws before base.Parent changes, leaving the previous
				// parent in place.
				if (!(value is ITwitterFormSettingsFrontend))
					throw new InvalidOperationException("Parent for " + GetType().Name + " must implement ITwitterFormSettingsFrontend interface.");

				base.Parent = value;
				this.parent = value as ITwitterFormSettingsFrontend;
			}
		}

		#region ITwitterFormSettings

		public virtual LinkInfoWrapper LinkInfo
		{
			get
			{
				if (this.backend.LinkInfoHasValue)
					return this.backend.LinkInfo;
				if (this.parent != null)
					return this.parent.LinkInfo;
				// Reached only when there is neither an override nor a parent.
				return (LinkInfoWrapper)Framework.Linkage.Data.LinkInfo.Empty;
			}
			set { this.backend.LinkInfo = value; this.backend.LinkInfoHasValue = true; }
		}

		#endregion
	}
}
