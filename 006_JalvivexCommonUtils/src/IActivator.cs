/*
 * Declares one method that takes a Type and returns an object.
 */
using System;

namespace Jalvivex.Common.Utils
{
	public interface IActivator
	{
		object CreateInstance(Type type);
	}
}
