using System.Collections.Generic;

namespace Jalvivex.Common.Utils.Collections
{
	/// <summary>
	/// A read-only view over a set: it reflects the set's changes, but rejects its own.
	/// </summary>
	public class ReadOnlySet<T> : System.Collections.ObjectModel.ReadOnlySet<T>
	{
		public ReadOnlySet(ISet<T> set) : base(set)
		{
		}
	}
}
