using System;

namespace Jalvivex.Config.Reader.Impl.Inpc
{
	/// <summary>
	/// A property change that a handler refused, or that failed while it was made or announced.
	/// </summary>
	public class PropertyChangeFailedException : Exception
	{
		public PropertyChangeFailedException(string message) : base(message)
		{
		}

		public PropertyChangeFailedException(Exception innerException) : base(innerException.Message, innerException)
		{
		}

		public PropertyChangeFailedException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
