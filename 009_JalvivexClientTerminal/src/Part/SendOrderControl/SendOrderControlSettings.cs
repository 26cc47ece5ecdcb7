/*
 * Resolves send-order control settings through a chain of settings objects. Each property getter
 * returns the backend value when its HasValue flag is set, otherwise asks the parent, and falls
 * back to a fixed default when there is no parent. Setters store the value and mark it present, so
 * a local value then shadows whatever the parent holds. The Parent setter caches the parent as the
 * frontend interface, and every getter relies on that cached reference to inherit values.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Config;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl
{
	[Interceptor(typeof(InpcRollbackInterceptor))]
	public abstract class SendOrderControlSettings : AbstractSettings, ISendOrderControlSettingsFrontend
	{
		private readonly SendOrderControlSettingsBackend backend;
		/// <summary>
		/// Typed copy of Parent, set only by the Parent setter; it stays null until a parent is
		/// assigned, and getters then fall back to defaults.
		/// </summary>
		private ISendOrderControlSettingsFrontend parent;

		public SendOrderControlSettings(SendOrderControlSettingsBackend backend)
			: base(backend)
		{
			this.backend = backend;
		}

		public override ISettings Parent
		{
			get => base.Parent;
			set
			{
				// A null value also fails this check and throws, so once a parent is assigned it
				// cannot be cleared through this setter.
				if (!(value is ISendOrderControlSettingsFrontend))
				{
					throw new InvalidOperationException($"Parent for {GetType().Name} must implement {nameof(ISendOrderControlSettingsFrontend)} interface.");
				}

				base.Parent = value;
				parent = value as ISendOrderControlSettingsFrontend;
			}
		}

		public virtual SendOrderControlHeaderDisplayType HeaderDisplayType
		{
			get
			{
				if (backend.HeaderDisplayTypeHasValue)
				{
					return backend.HeaderDisplayType;
				}

				if (parent != null)
				{
					return parent.HeaderDisplayType;
				}

				return SendOrderControlHeaderDisplayType.ShowAll;
			}
			set
			{
				backend.HeaderDisplayType = value;
				// Raising the flag is what makes the stored value win over the parent; writing
				// only the value would leave the getter still inheriting.
				backend.HeaderDisplayTypeHasValue = true;
			}
		}

		public virtual bool UsShowSharesQuantityFields
		{
			get
			{
				if (backend.UsShowSharesQuantityFieldsHasValue)
				{
					return backend.UsShowSharesQuantityFields;
				}

				// With neither a local value nor a parent this is false.
				return parent != null && parent.UsShowSharesQuantityFields;
			}
			set
			{
				backend.UsShowSharesQuantityFields = value;
				backend.UsShowSharesQuantityFieldsHasValue = true;
			}
		}

		public virtual bool UtexShowSharesQuantityFields
		{
			get
			{
				if (backend.UtexShowSharesQuantityFieldsHasValue)
				{
					return backend.UtexShowSharesQuantityFields;
				}

				// Unlike the US flag above, a missing parent makes this true.
				return parent == null || parent.UtexShowSharesQuantityFields;
			}
			set
			{
				backend.UtexShowSharesQuantityFields = value;
				backend.UtexShowSharesQuantityFieldsHasValue = true;
			}
		}

		public virtual int NumPudMultiplier
		{
			get
			{
				if (backend.NumPudMultiplierHasValue)
				{
					return backend.NumPudMultiplier;
				}

				if (parent != null)
				{
					return parent.NumPudMultiplier;
				}

				// Zero is the result when nothing in the chain sets a multiplier.
				return 0;
			}
			set
			{
				backend.NumPudMultiplier = value;
				backend.NumPudMultiplierHasValue = true;
			}
		}

		public virtual string UsDefaultDestination
		{
			get
			{
				if (backend.UsDefaultDestinationHasValue)
				{
					return backend.UsDefaultDestination;
				}

				if (parent != null)
				{
					return parent.UsDefaultDestination;
				}

				// Fallback destination when neither this object nor any parent sets one.
				return "SMARTTV";
			}
			set
			{
				backend.UsDefaultDestination = value;
				backend.UsDefaultDestinationHasValue = true;
			}
		}

		public virtual bool ShowLotPrice
		{
			get
			{
				if (backend.ShowLotPriceHasValue)
				{
					return backend.ShowLotPrice;
				}

				return parent != null && parent.ShowLotPrice;
			}
			set
			{
				backend.ShowLotPrice = value;
				backend.ShowLotPriceHasValue = true;
			}
		}
	}
}
