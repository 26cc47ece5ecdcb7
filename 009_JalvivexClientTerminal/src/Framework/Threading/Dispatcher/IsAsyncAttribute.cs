/*
 * Marker attribute; DispatcherResolvingInterceptor runs methods carrying it asynchronously.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Threading.Dispatcher
{
	public class IsAsyncAttribute : Attribute
	{}
}
