using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.YesterdayCloseAnnotation {
	/// <summary>
	/// The interceptor raises PropertyChanged for the virtual setters, so properties must stay
	/// virtual and instances must come from the proxy creator.
	/// </summary>
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public class YesterdayCloseAnnotationModel : AutoNotifyBaseClass {
		public virtual double PreviousPrice { get; set; }

		public virtual double LotSize { get; set; }
	}
}
