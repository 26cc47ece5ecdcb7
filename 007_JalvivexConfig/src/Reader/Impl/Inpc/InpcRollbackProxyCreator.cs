/*
 * Builds Castle class proxies of a type, passing the given arguments to its constructor and
 * attaching a new InpcRollbackInterceptor to each proxy; the generic Create only casts.
 */
using System;
using Castle.DynamicProxy;

namespace Jalvivex.Config.Reader.Impl.Inpc
{
	/// <summary>
	/// Creates class proxies whose property setters go through InpcRollbackInterceptor.
	/// </summary>
	public class InpcRollbackProxyCreator
	{
		public static readonly InpcRollbackProxyCreator Instance = new InpcRollbackProxyCreator();

		/// <summary>
		/// Shared by every Create call, so each proxy type is generated once and reused.
		/// </summary>
		private readonly ProxyGenerator generator = new ProxyGenerator();

		public T Create<T>(params object[] constructorArguments) where T : class
		{
			return (T)Create(typeof(T), constructorArguments);
		}

		public object Create(Type type, params object[] constructorArguments)
		{
			return generator.CreateClassProxy(type, constructorArguments, new InpcRollbackInterceptor());
		}
	}
}
