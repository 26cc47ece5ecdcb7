using System;

namespace Jalvivex.Common.Utils
{
	/// <summary>
	/// Specifies a universal display name for a class or member.
	/// </summary>
	public class UniversalDisplayNameAttribute : Attribute
	{
		/// <summary>
		/// Leaves DisplayName null, so ComplementDisplayName falls back to the member name.
		/// </summary>
		public UniversalDisplayNameAttribute() { }

		public UniversalDisplayNameAttribute(string displayName)
		{
			this.displayName = displayName;
		}

		/// <summary>
		/// Stores the character as a one-character string.
		/// </summary>
		public UniversalDisplayNameAttribute(char displayName)
		{
			this.displayName = displayName.ToString();
		}

		private readonly string displayName;

		public string DisplayName => displayName;
	}
}
