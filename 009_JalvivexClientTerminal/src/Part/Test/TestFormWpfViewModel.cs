/*
 * Abstract test-form view model holding Value and MaxValue, obtained through Create as a proxy
 * from the auto-notify proxy creator.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.Test.Data;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.Test
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class TestFormWpfViewModel : AutoNotifyBaseClass
	{
		public static TestFormWpfViewModel Create()
		{
			return AutoNotifyPropertyChangedProxyCreator.Instance.Create<TestFormWpfViewModel>();
		}

		/// <summary>
		/// Virtual so the Castle proxy can intercept these accessors.
		/// </summary>
		public virtual int Value { get; set; }
		public virtual int MaxValue { get; set; }
	}
}
