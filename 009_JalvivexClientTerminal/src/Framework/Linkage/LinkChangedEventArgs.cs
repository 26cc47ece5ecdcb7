/*
 * Carries the link value before and after a change as read-only references set once at
 * construction; either may be null.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
	public class LinkChangedEventArgs<TLinkData> : EventArgs where TLinkData : class
	{
		public LinkChangedEventArgs(TLinkData oldLink, TLinkData newLink)
		{
			this.oldLink = oldLink;
			this.newLink = newLink;
		}

		private readonly TLinkData oldLink;
		private readonly TLinkData newLink;

		public TLinkData OldLink
		{
			get { return oldLink; }
		}

		public TLinkData NewLink
		{
			get { return newLink; }
		}
	}
}
