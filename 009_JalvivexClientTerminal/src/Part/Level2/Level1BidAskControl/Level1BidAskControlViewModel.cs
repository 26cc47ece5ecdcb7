/*
 * View model for the level-one bid/ask control. It holds the Level1Row being shown and reacts to
 * no settings. Instances come only from Create, which builds a proxy carrying the auto-notify
 * interceptor named in the attribute.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.Level2.Level1BidAskControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class Level1BidAskControlViewModel : SettingsAwareNotifyPropertyChangedViewModelBase<Level2ControlSettings>
    {
        public static Level1BidAskControlViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return AutoNotifyPropertyRealChangedProxyCreator.Instance.Create<Level1BidAskControlViewModel>(uiDispatcher);
        }

        /// <summary>
        /// Protected, so callers go through Create. The dispatcher argument is accepted for the
        /// proxy factory but not kept by this class.
        /// </summary>
        protected Level1BidAskControlViewModel(IDispatcherProvider uiDispatcher)
        {
        }

        protected override void ApplySettings(Level2ControlSettings oldSettings, Level2ControlSettings newSettings)
        {
        }

        /// <summary>
        /// Virtual so the proxy built by Create can intercept reads and writes of this property.
        /// </summary>
        public virtual Level1Row Model
        {
            get; set;
        }
    }
}
