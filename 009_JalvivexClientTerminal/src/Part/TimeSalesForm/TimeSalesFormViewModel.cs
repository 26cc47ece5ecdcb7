/*
 * Abstract view model for the Time & Sales form, created as a proxy so AutoNotify interception can
 * raise property changes; ApplySettings swaps in the settings and announces Settings.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.TimeSalesForm {
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class TimeSalesFormViewModel : AutoNotifyBaseClass {
        public static TimeSalesFormViewModel Create()
            => AutoNotifyPropertyChangedProxyCreator.Instance.Create<TimeSalesFormViewModel>();

        private TimeSalesFormSettings settings;

        /// <summary>
        /// Translated on every read.
        /// </summary>
        public string Title => Strings.T("Time & Sales");

        public TimeSalesFormSettings Settings => settings;

        public void ApplySettings(TimeSalesFormSettings settings) {
            this.settings = settings;
            RaisePropertyChanged(() => Settings);
        }
    }
}
