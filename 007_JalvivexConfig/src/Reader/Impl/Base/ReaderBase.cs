using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.Config.Reader.Impl.Base
{
	/// <summary>
	/// Base of settings readers; made through InpcRollbackProxyCreator, its virtual setters raise PropertyChangingEx and PropertyChanged.
	/// </summary>
	public abstract class ReaderBase : INotifyPropertyChangingEx
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public event PropertyChangingExEventHandler PropertyChangingEx;

		protected internal void NotifyPropertyChanging(PropertyChangingExEventArgs e)
		{
			PropertyChangingEx?.Invoke(this, e);
		}

		protected internal void NotifyPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		protected void NotifyPropertyChanged<T>(Expression<Func<T>> propertyExpression)
		{
			NotifyPropertyChanged(GetPropertyName(propertyExpression));
		}

		/// <summary>
		/// The name of the member that the expression reads, as in () => x.Visibility.
		/// </summary>
		public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
		{
			var body = propertyExpression.Body;
			if (body is UnaryExpression unary)
				body = unary.Operand;
			var member = body as MemberExpression;
			if (member == null)
				throw new ArgumentException("The expression must read a property", nameof(propertyExpression));
			return member.Member.Name;
		}
	}
}
