/*
 * Castle DynamicProxy interceptor that runs every proxied call on a given dispatcher. For the
 * target interface it builds, once per type, a table from method name to invocation type and
 * dispatcher priority, read from IsAsync, AsyncWhenRequired and Priority attributes. Intercept
 * looks up the called method by name and hands the invocation to RunOnDispatcher together with a
 * delegate that invokes the real target.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.Common.Threading.Dispatcher;
using Jalvivex.Common.Utils;
using Castle.DynamicProxy;
using PriorityAttribute = Jalvivex.ClientTerminal.Framework.Threading.Resolution.PriorityAttribute;

namespace Jalvivex.ClientTerminal.Framework.Threading.Resolution
{
	public class DispatcherResolvingInterceptor : IInterceptor
	{
		/// <summary>
		/// Stores the invocation type and priority in one byte each; the properties cast them back
		/// to their enums.
		/// </summary>
		private struct InvocationArgs
		{
			private readonly byte async;
			private readonly byte priority;

			public InvocationArgs(AsyncInvocationType async, System.Windows.Threading.DispatcherPriority priority)
			{
				this.async = (byte) async;
				this.priority = (byte) priority;
			}

			public AsyncInvocationType InvocationType
			{
				get { return (AsyncInvocationType) async; }
			}

			public System.Windows.Threading.DispatcherPriority Priority
			{
				get { return (System.Windows.Threading.DispatcherPriority) priority; }
			}
		}

		private const int DefaultDispatcherTimeout = -1;
		private static readonly Type asyncAttribute = typeof(IsAsyncAttribute);
		private static readonly Type asyncWhenRequiredAttribute = typeof(AsyncWhenRequiredAttribute);
		private static readonly Type priorityAttribute = typeof(PriorityAttribute);
		private static readonly Action<AbstractInvocation> invokeOnTargetDelegate;

		static DispatcherResolvingInterceptor()
		{
			// InvokeMethodOnTarget is protected on Castle's AbstractInvocation, and a missing
			// method fails type initialization, so no interceptor can be built. The delegate is
			// open-instance: its single argument is the invocation to run.
			var method = typeof(AbstractInvocation).GetMethod("InvokeMethodOnTarget",
				BindingFlags.Instance | BindingFlags.NonPublic);
			if (method == null)
				throw new InvalidOperationException("Can't find protected InvokeMethodOnTarget method in the " + typeof(AbstractInvocation).Name +
													" class");

			invokeOnTargetDelegate =
				(Action<AbstractInvocation>) Delegate.CreateDelegate(typeof(Action<AbstractInvocation>), method);
		}

		private readonly IDispatcherProvider dispatcher;
		private readonly IDictionary<string, InvocationArgs> methodInvocationTypes;
		private readonly Type targetInterface;

		public DispatcherResolvingInterceptor(IDispatcherProvider dispatcher, Type targetInterface)
		{
			this.dispatcher = dispatcher;
			this.targetInterface = targetInterface;
			methodInvocationTypes = getMethodInvocationTypes(targetInterface);
		}

		/// <summary>
		/// Memoized per interface type, so the attribute scan runs once per type however many
		/// interceptors are created.
		/// </summary>
		private static readonly Func<Type, IDictionary<string, InvocationArgs>> getMethodInvocationTypes =
			Memoization.ThreadsafeMemoize<Type, IDictionary<string, InvocationArgs>>(GetMethodInvocationTypesInternal);

		private static IDictionary<string, InvocationArgs> GetMethodInvocationTypesInternal(Type type)
		{
			var methods = type.GetHierarchyMethods();
			var methodInvocationInfo = new Dictionary<string, InvocationArgs>(methods.Length);
			foreach (var mi in methods)
			{
				var miAsync = AsyncInvocationType.Synchronous;
				var miPriority = System.Windows.Threading.DispatcherPriority.Normal;

				// Defaults are synchronous at Normal priority. IsAsync gives Asynchronous,
				// AsyncWhenRequired gives AsyncIfRequired, and both together throw; with several
				// Priority attributes the first one returned wins.
				if (mi.GetCustomAttributes(asyncAttribute, true).Length != 0)
					miAsync = AsyncInvocationType.Asynchronous;
				if (mi.GetCustomAttributes(asyncWhenRequiredAttribute, true).Length != 0)
				{
					if (miAsync != AsyncInvocationType.Synchronous)
						throw new InvalidOperationException("Method " + type.Name + "." + mi.Name + " is decorated with both " + asyncAttribute.Name +
															" and " + asyncWhenRequiredAttribute.Name + " which isn't allowed");
					miAsync = AsyncInvocationType.AsyncIfRequired;
				}
				var priorityAttributes = mi.GetCustomAttributes(priorityAttribute, true);
				if (priorityAttributes.Length != 0)
					miPriority = ((PriorityAttribute) priorityAttributes[0]).Priority;

				// Keyed by name only, so overloads share one entry and the last one enumerated
				// sets it.
				methodInvocationInfo[mi.Name] = new InvocationArgs(miAsync, miPriority);
			}
			return methodInvocationInfo;
		}

		public void Intercept(IInvocation invocation)
		{
			var methodName = invocation.Method.Name;
			InvocationArgs invocationArgs;
			// A name missing from the table, such as a method outside the interface hierarchy,
			// throws instead of running.
			if (!methodInvocationTypes.TryGetValue(methodName, out invocationArgs))
				throw new InvalidOperationException("Method " + (invocation.Method.ReflectedType?.Name ?? "<null>") + "." + methodName +
													" wasn't found in type " + targetInterface?.ToString());
			dispatcher.RunOnDispatcher(invokeOnTargetDelegate, invocationArgs.InvocationType, DefaultDispatcherTimeout, invocationArgs.Priority, invocation);
		}
	}
}
