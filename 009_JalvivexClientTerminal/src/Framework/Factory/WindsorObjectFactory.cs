using System;
using System.Collections.Generic;

using Castle.Windsor;

using NLog;

namespace Jalvivex.ClientTerminal.Framework.Factory
{
	/// <summary>
	/// Creates objects using <see cref="IWindsorContainer"/> if possible.
	/// </summary>
	/// <typeparam name="TObject">base type of the produced object</typeparam>
	public class WindsorObjectFactory<TObject> : SimpleObjectFactory<TObject>
	{
		private readonly IWindsorContainer windsorContainer;
		private readonly HashSet<Type> typesUnavailableFromContainer = new HashSet<Type>();

		public WindsorObjectFactory(IWindsorContainer windsorContainer)
		{
			this.windsorContainer = windsorContainer;
		}

		/// <summary>
		/// Created an object using windsor if possible.
		/// </summary>
		/// <param name="specificObjectType">type of the object being created</param>
		/// <returns>object created</returns>
		protected override TObject CreateAnObject(Type specificObjectType)
		{
			// Types that failed once are remembered and go straight to Activator, skipping the
			// container on later calls.
			if (!typesUnavailableFromContainer.Contains(specificObjectType))
			{
				TObject result;

				if (TryGetFromContainer(specificObjectType, out result))
				{
					return result;
				}

				// A failure is cached permanently for this factory instance, even when resolution
				// failed for a transient reason.
				typesUnavailableFromContainer.Add(specificObjectType);
			}

			return base.CreateAnObject(specificObjectType);
		}

		private bool TryGetFromContainer(Type specificObjectType, out TObject obj)
		{
			obj = default(TObject);

			// Checked first so unregistered types avoid the cost of a thrown resolution exception.
			if (!windsorContainer.Kernel.HasComponent(specificObjectType))
			{
				// doesn't have one
				return false;
			}

			try
			{
				// Any resolution failure, including a failed cast, is swallowed and treated as
				// unavailable from the container.
				obj = (TObject)windsorContainer.Resolve(specificObjectType);

				return true;
			}
			catch (Exception)
			{
				// can't get from windsor container

				return false;
			}
		}
	}
}
