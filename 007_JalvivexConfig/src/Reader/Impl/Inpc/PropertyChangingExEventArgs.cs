using System.ComponentModel;

namespace Jalvivex.Config.Reader.Impl.Inpc
{
	/// <summary>
	/// Announces a property change before it is made. A handler may veto it (AllowChange false,
	/// with a RejectReason) and, when CanChangeValue is true, put another value in its place.
	/// </summary>
	public class PropertyChangingExEventArgs : PropertyChangingEventArgs
	{
		private object newValue;

		public PropertyChangingExEventArgs(string propertyName, object oldValue, object newValue, bool canChangeValue = true)
			: base(propertyName)
		{
			OldValue = oldValue;
			this.newValue = newValue;
			CanChangeValue = canChangeValue;
			AllowChange = true;
		}

		public object OldValue { get; }

		public object NewValue
		{
			get { return newValue; }
			set
			{
				if (!CanChangeValue)
					throw new System.InvalidOperationException("The new value of " + PropertyName + " can't be replaced");
				newValue = value;
			}
		}

		public bool CanChangeValue { get; }

		public bool AllowChange { get; set; }

		public string RejectReason { get; set; }
	}
}
