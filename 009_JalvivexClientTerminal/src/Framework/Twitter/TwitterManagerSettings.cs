/*
 * Stores the Twitter consumer key and secret in two layers. The backend holds raw values, each
 * with a HasValue flag. The frontend reads from its backend when the flag is set, otherwise from
 * its parent frontend, and otherwise returns the built-in default text. Setting a value through
 * the frontend writes it to the backend and sets the flag.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Framework.Twitter {
	[FrontendSettingsType(typeof(TwitterManagerSettings))]
	public class TwitterManagerSettingsBackend : AbstractSettingsBackend, ITwitterManagerSettingsBackend {
		
		protected string consumerKey = "YOUR_TWITTER_CONSUMER_KEY";
		protected string consumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";

		public string ConsumerKey {
			get { return consumerKey; }
			set { consumerKey = value; }
		}

		public bool ConsumerKeyHasValue { get; set; }

		public string ConsumerSecret {
			get { return consumerSecret; }
			set { consumerSecret = value; }
		}

		public bool ConsumerSecretHasValue { get; set; }
	}

	/// <summary>
	/// Properties are virtual, which Castle class proxies need in order to intercept them.
	/// </summary>
	[Interceptor(typeof(InpcRollbackInterceptor))]
	public abstract class TwitterManagerSettings : AbstractSettings, ITwitterManagerSettingsFrontend {
		
		private readonly TwitterManagerSettingsBackend backend;

		public TwitterManagerSettings(TwitterManagerSettingsBackend backend)
			: base(backend) {
			this.backend = backend;
		}
		
		public override ISettings Parent {
			get { return base.Parent; }
			set {
				// Any other type is rejected, and so is null, because the is-check is false for
				// null.
				if (!(value is ITwitterManagerSettingsFrontend)) {
					throw new System.InvalidOperationException(string.Format("Parent for {0} must implement {1} interface.", GetType().Name, typeof(ITwitterManagerSettingsFrontend).Name));
				}
				base.Parent = value;
				parent = value as ITwitterManagerSettingsFrontend;
			}
		
		}
		/// <summary>
		/// Typed copy of Parent used by the getters. It stays null until Parent is set, and then
		/// the getters fall through to the default text.
		/// </summary>
		private ITwitterManagerSettingsFrontend parent;

		public virtual string ConsumerKey {
			get {
				return
					backend.ConsumerKeyHasValue ? backend.ConsumerKey :
					parent != null ? parent.ConsumerKey :
					"YOUR_TWITTER_CONSUMER_KEY";
			}
			set {
				backend.ConsumerKey = value;
				backend.ConsumerKeyHasValue = true;
			}
		}

		public virtual string ConsumerSecret {
			get {
				return backend.ConsumerSecretHasValue ? backend.ConsumerSecret :
					parent != null ? parent.ConsumerSecret :
					"YOUR_TWITTER_CONSUMER_SECRET";
			}
			set {
				backend.ConsumerSecret = value;
				backend.ConsumerSecretHasValue = true;
			}
		}
	}
}
