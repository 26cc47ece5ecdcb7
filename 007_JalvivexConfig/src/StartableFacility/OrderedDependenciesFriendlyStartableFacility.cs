/*
 * Wraps Castle's startable facility and its registration extensions. Each Start, StartUsingMethod
 * and StopUsingMethod forwards to Castle, and the Expression<Action<T>> overloads first turn the
 * lambda into the name of the method it calls.
 */
using System;
using System.Linq.Expressions;
using Castle.MicroKernel.Registration;
using CastleStartable = Castle.Facilities.Startable;

namespace Jalvivex.Config.StartableFacility
{
	/// <summary>
	/// Castle's startable facility, which already starts a startable dependency first.
	/// </summary>
	public class OrderedDependenciesFriendlyStartableFacility : CastleStartable.StartableFacility
	{
	}

	public static class StartableRegistrationExtensions
	{
		public static ComponentRegistration<T> Start<T>(this ComponentRegistration<T> registration) where T : class
		{
			return CastleStartable.StartableFacilityRegistrationExtensions.Start(registration);
		}

		public static ComponentRegistration<T> StartUsingMethod<T>(this ComponentRegistration<T> registration, string methodName) where T : class
		{
			return CastleStartable.StartableFacilityRegistrationExtensions.StartUsingMethod(registration, methodName);
		}

		/// <summary>
		/// Takes a method group such as x =&gt; x.Start, typed as Func&lt;T, Action&gt;; a lambda
		/// that calls a void method, x =&gt; x.Start(), cannot convert to it and binds to the
		/// Action&lt;T&gt; overload.
		/// </summary>
		public static ComponentRegistration<T> StartUsingMethod<T>(this ComponentRegistration<T> registration, Expression<Func<T, Action>> method) where T : class
		{
			return CastleStartable.StartableFacilityRegistrationExtensions.StartUsingMethod(registration, method);
		}

		/// <summary>
		/// The method that the lambda calls, as in x => x.Start().
		/// </summary>
		public static ComponentRegistration<T> StartUsingMethod<T>(this ComponentRegistration<T> registration, Expression<Action<T>> method) where T : class
		{
			// Passes the extracted name to the string overload, which forwards it to Castle.
			return StartUsingMethod(registration, CalledMethodName(method));
		}

		public static ComponentRegistration<T> StopUsingMethod<T>(this ComponentRegistration<T> registration, string methodName) where T : class
		{
			return CastleStartable.StartableFacilityRegistrationExtensions.StopUsingMethod(registration, methodName);
		}

		public static ComponentRegistration<T> StopUsingMethod<T>(this ComponentRegistration<T> registration, Expression<Func<T, Action>> method) where T : class
		{
			return CastleStartable.StartableFacilityRegistrationExtensions.StopUsingMethod(registration, method);
		}

		public static ComponentRegistration<T> StopUsingMethod<T>(this ComponentRegistration<T> registration, Expression<Action<T>> method) where T : class
		{
			return StopUsingMethod(registration, CalledMethodName(method));
		}

		private static string CalledMethodName<T>(Expression<Action<T>> method)
		{
			// Only a body that is a method call is accepted. Its name is kept and its target and
			// arguments are dropped, so x => x.Start() and x => x.Start(1) both give "Start".
			var call = method.Body as MethodCallExpression;
			if (call == null)
				throw new ArgumentException("The expression must call a method of the component, as in x => x.Start()", nameof(method));
			return call.Method.Name;
		}
	}
}
