using System;
using System.Reflection;

namespace Jalvivex.ClientTerminal.Framework.Factory
{
	/// <summary>
	/// Implements <see cref="IObjectFactory{TObject}"/> by calling just new.
	/// </summary>
	/// <typeparam name="TObject">base type of the produced object</typeparam>
	public class SimpleObjectFactory<TObject> : IObjectFactory<TObject>
	{
		readonly Type objectType = typeof(TObject);

		/// <summary>
		/// Called Just before an object will actually be instantiated.
		/// </summary>
		/// <param name="specificObjectType">expected type of the produced object</param>
		/// <returns>object supposed to be produced</returns>
		protected virtual TObject CreateAnObject(Type specificObjectType)
		{
			// Requires a public parameterless constructor; otherwise Activator throws.
			return (TObject)Activator.CreateInstance(specificObjectType);
		}

		/// <summary>
		/// Called just before the resulting object is going to be returned by <see cref="Get(Type)"/> or <see cref="Get{T}"/>.
		/// </summary>
		/// <param name="result">resulting object</param>
		/// <returns>actual object being returned</returns>
		protected virtual TObject PostProcessResult(TObject result)
		{
			return result;
		}

		public virtual TObject Get<T>() where T : TObject
		{
			return Get(typeof(T));
		}

		public virtual TObject Get(Type specificObjectType)
		{
			// Rejects types outside TObject's hierarchy before anything is created.
			if (!objectType.IsAssignableFrom(specificObjectType))
			{
				throw new InvalidOperationException($"Supplied type {specificObjectType.FullName} doesn't derive from {objectType.FullName} and can't be created.");
			}

			TObject result = CreateAnObject(specificObjectType);

			return PostProcessResult(result);
		}
	}
}
