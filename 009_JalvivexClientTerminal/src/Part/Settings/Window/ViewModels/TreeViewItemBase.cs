/*
 * Base for every tree node: abstract title members, plus selection, expansion and highlight flags
 * whose change notifications come from the interceptor, and the time of the last collapse.
 */
using System;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.Common.Utils.Environment;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.Settings.Window.ViewModels
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class TreeViewItemBase : AutoNotifyBaseClass
	{
		private bool isExpanded;
		private int lastCollapsedTime;

		public abstract string GroupTitle { get; set; }
		public abstract string Title { get; set; }
		public abstract string FullTitle { get; }

		public virtual bool IsSelected { get; set; }

		public virtual bool IsExpanded
		{
			get { return isExpanded; }
			set
			{
				// Only a change from expanded to collapsed records the time, using
				// Environment.TickCount in milliseconds.
				if (isExpanded && !value)
					lastCollapsedTime = Environment.TickCount;
				isExpanded = value;
			}
		}

		public virtual bool IsHighlighted { get; set; }

		/// <summary>
		/// Compares the value GetTickCount32Past gives for the stored collapse time with the limit;
		/// the presenter passes 200.
		/// </summary>
		public bool WasCollapsedInLast(int milliseconds)
		{
			return OperatingSystemEnvironment.GetTickCount32Past(lastCollapsedTime) <= milliseconds;
		}
	}
}
