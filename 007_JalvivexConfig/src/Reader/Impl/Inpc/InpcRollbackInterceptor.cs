using System;
using Castle.DynamicProxy;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Base;

namespace Jalvivex.Config.Reader.Impl.Inpc
{
	/// <summary>
	/// Wraps every virtual property setter of a ReaderBase: PropertyChangingEx goes out first and
	/// may veto the change or replace the value; the value is then set and, on a savable object,
	/// saved - a failed save puts the old value back; PropertyChanged goes out last. A veto or a
	/// failure throws PropertyChangeFailedException.
	/// </summary>
	[Serializable]
	public class InpcRollbackInterceptor : IInterceptor
	{
		public void Intercept(IInvocation invocation)
		{
			var method = invocation.Method;
			var target = invocation.Proxy as ReaderBase;
			if (target == null || !method.IsSpecialName || !method.Name.StartsWith("set_") || invocation.Arguments.Length != 1)
			{
				invocation.Proceed();
				return;
			}

			var propertyName = method.Name.Substring(4);
			var property = invocation.TargetType.GetProperty(propertyName);
			var oldValue = property != null && property.CanRead ? property.GetValue(invocation.Proxy, null) : null;
			var args = new PropertyChangingExEventArgs(propertyName, oldValue, invocation.Arguments[0]);

			try
			{
				target.NotifyPropertyChanging(args);
			}
			catch (Exception ex)
			{
				if (args.AllowChange)
					throw new PropertyChangeFailedException(ex);
				throw new PropertyChangeFailedException(string.Format("One of the consumers canceled the property changing with the exception:\n{0}", ex.Message), ex);
			}
			if (!args.AllowChange)
				throw new PropertyChangeFailedException(args.RejectReason);

			invocation.SetArgumentValue(0, args.NewValue);
			invocation.Proceed();

			var savable = target as ISavable;
			if (savable != null)
			{
				try
				{
					savable.Save();
				}
				catch (Exception ex)
				{
					invocation.SetArgumentValue(0, oldValue);
					invocation.Proceed();
					throw new PropertyChangeFailedException(string.Format("The change of {0} could not be saved and was rolled back:\n{1}", propertyName, ex.Message), ex);
				}
			}

			try
			{
				target.NotifyPropertyChanged(propertyName);
			}
			catch (Exception ex)
			{
				throw new PropertyChangeFailedException(string.Format("One of the consumers or the subscribers for the property failed with the exception:\n{0}", ex), ex);
			}
		}
	}
}
