/*
 * Event data carrying only the part of a window's link info that changed, as a PartialLinkInfo
 * fixed at construction.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
	public class WindowLinkChangedEventArgs : EventArgs
	{
		private readonly PartialLinkInfo changedLinkInfo;

		public WindowLinkChangedEventArgs(PartialLinkInfo changedLinkInfo)
		{
			this.changedLinkInfo = changedLinkInfo;
		}

		public PartialLinkInfo ChangedLinkInfo
		{
			get { return changedLinkInfo; }
		}
	}
}
