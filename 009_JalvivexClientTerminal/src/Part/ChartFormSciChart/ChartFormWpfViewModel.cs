/*
 * Backs a WPF chart window's interval picker. The class is abstract and its constructor protected,
 * so instances come from Create, which makes an auto-notify proxy. The interceptor on that proxy
 * lets virtual properties such as SelectedInterval raise change notifications. AvailableIntervals
 * offers eight fixed intervals, from one minute to one month, each wrapped with its display
 * caption.
 */
using System.Collections.Generic;

using Jalvivex.Common.Transport.Tcp.Messages.Data;

using Castle.Core;

using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;

namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class ChartFormWpfViewModel : AutoNotifyBaseClass
    {
        /// <summary>
        /// A new list is built for each instance. It is exposed only as IEnumerable, but it is not
        /// copied.
        /// </summary>
        private readonly List<IntervalItemViewModel> availableIntervals =
            new List<IntervalItemViewModel>
            {
                new IntervalItemViewModel(ChartIntervals.Min1),
                new IntervalItemViewModel(ChartIntervals.Min5),
                new IntervalItemViewModel(ChartIntervals.Min15),
                new IntervalItemViewModel(ChartIntervals.Min30),
                new IntervalItemViewModel(ChartIntervals.Hour),
                new IntervalItemViewModel(ChartIntervals.Day),
                new IntervalItemViewModel(ChartIntervals.Week),
                new IntervalItemViewModel(ChartIntervals.Month)
};

		protected ChartFormWpfViewModel()
		{

		}

		public static ChartFormWpfViewModel Create()
		{
	        return AutoNotifyPropertyChangedProxyCreator.Instance.Create<ChartFormWpfViewModel>();
		}

        public IEnumerable<IntervalItemViewModel> AvailableIntervals
        {
            get { return availableIntervals; }
        }

        /// <summary>
        /// Virtual so the intercepting proxy can override it. Until it is set, it holds
        /// default(IntervalItemViewModel), whose Caption is null.
        /// </summary>
        public virtual IntervalItemViewModel SelectedInterval { get; set; }
    }

    /// <summary>
    /// Immutable value pairing an interval with its caption. The caption is resolved once in the
    /// constructor rather than on each read.
    /// </summary>
    public struct IntervalItemViewModel
    {
        readonly ChartIntervals interval;
        readonly string caption;

        public IntervalItemViewModel(ChartIntervals interval)
        {
            this.interval = interval;
            this.caption = DisplayNameHelper.GetEnumValueDisplayName(interval);
        }

        public ChartIntervals Interval { get { return interval; } }
        public string Caption { get { return caption; } }
    }
}
