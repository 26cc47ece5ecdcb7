using System;

namespace Jalvivex.Config.Reader.Settings.Attributes
{
	/// <summary>
	/// Marks a settings member that provides a nested settings object of its own.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ProvidesAttribute : Attribute
	{
	}
}
