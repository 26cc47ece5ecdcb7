/*
 * One tweet shown by the Twitter control, with virtual properties the interceptor can wrap for
 * change notification. Deleted marks a tweet reported as removed that still stays listed until the
 * periodic cleanup drops it.
 */
using System;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.AutoNotify;

namespace Jalvivex.ClientTerminal.Part.TwitterControl
{
	[Interceptor(typeof(AutoNotifyPropertyRealChangedInterceptor))]
	public abstract class TweetRow : AutoNotifyBaseClass
	{
		public virtual string Id { get; set; }
		public virtual string UserName { get; set; }
		public virtual string UserLogin { get; set; }
		public virtual Uri UserAvatar { get; set; }
		public virtual string Text { get; set; }
		public virtual bool Deleted { get; set; }
		public virtual DateTime CreationDate { get; set; }
	}
}
