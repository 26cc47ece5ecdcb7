/*
 * Windsor calls Install with the container, which runs three abstract steps that a derived
 * installer fills, in the order core, transport, storage.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace Jalvivex.Config.StartableFacility
{
	/// <summary>
	/// An installer in three steps: core components, transport, storage.
	/// </summary>
	public abstract class UniversalInstaller : IWindsorInstaller
	{
		public void Install(IWindsorContainer container, IConfigurationStore store)
		{
			// A step that throws stops the ones after it.
			InstallCore(container);
			InstallTransport(container);
			InstallStorage(container);
		}

		protected abstract void InstallCore(IWindsorContainer container);

		protected abstract void InstallTransport(IWindsorContainer container);

		protected abstract void InstallStorage(IWindsorContainer container);
	}
}
