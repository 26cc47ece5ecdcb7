/*
 * Holds the link info and Level2Type for a Level2 form as virtual properties. The attached
 * AutoNotifyPropertyChangedInterceptor can intercept them through a Castle proxy.
 */
using System;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Part.Level1Control;
using Jalvivex.ClientTerminal.Part.Settings.Common;

namespace Jalvivex.ClientTerminal.Part.Level2Form
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public class Level2FormModel : AutoNotifyBaseClass
	{
		/// <summary>
		/// Starts as LinkInfo.Empty rather than null, so the getter returns that value until a
		/// caller sets one.
		/// </summary>
		LinkInfo linkInfo = LinkInfo.Empty;

		protected Level2FormModel()
		{
		}

        public virtual LinkInfo LinkInfo
        {
            get { return linkInfo; }
            set { linkInfo = value; }
        }

        public virtual Level2Type Type { get; set; }
    }
}
