/*
 * Holds the Time & Sales form's link info and size-filter state as virtual properties that the
 * Castle interceptor can wrap for change notification. Link info starts as LinkInfo.Empty rather
 * than null.
 */
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;

namespace Jalvivex.ClientTerminal.Part.TimeSalesForm
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class TimeSalesFormModel : AutoNotifyBaseClass
	{
		private LinkInfo linkInfo = LinkInfo.Empty;

		public virtual LinkInfo LinkInfo
		{
			get { return linkInfo; }
			set { linkInfo = value; }
		}

		public virtual bool UseFilter { get; set; }

		public virtual long SizeFilterValue { get; set; }
	}
}
