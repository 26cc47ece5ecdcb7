/*
 * Marker attribute with no properties; it carries no data and does nothing by itself.
 */
using System;

namespace Jalvivex.Common.Utils
{
	public class VisibleForTestingAttribute : Attribute
	{
		public VisibleForTestingAttribute()
		{ }
	}
}
