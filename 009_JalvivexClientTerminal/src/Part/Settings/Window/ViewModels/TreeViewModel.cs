/*
 * Keeps a list of group view models sorted by GroupTitle and then by Title, both compared
 * ordinally, by inserting each new group at its sorted position.
 */
using System;
using System.ComponentModel;
using JetBrains.Annotations;

namespace Jalvivex.ClientTerminal.Part.Settings.Window.ViewModels
{
	public class TreeViewModel
	{
		private readonly BindingList<GroupViewModel> groups = new BindingList<GroupViewModel>();
		public BindingList<GroupViewModel> Groups { get { return groups; } }

		private int CompareGroups([NotNull] GroupViewModel x, [NotNull] GroupViewModel y)
		{
			int result = string.Compare(x.GroupTitle, y.GroupTitle, StringComparison.Ordinal);
			if(result == 0)
				result = string.Compare(x.Title, y.Title, StringComparison.Ordinal);
			return result;
		}

		public void AddGroup([NotNull] GroupViewModel groupViewModel)
		{
			// The group goes in front of the first existing group that sorts after it; if there is
			// none, it is appended. Equal keys go after the existing equals. For example, titles
			// "A" and "C" with "B" added give index 1, and an empty list gives index 0.
			int count = groups.Count;
			for(int i = 0; i < count; i++)
			{
				if(CompareGroups(groups[i], groupViewModel) > 0)
				{
					count = i;
					break;
				}
			}
			groups.Insert(count, groupViewModel);
		}
	}
}
