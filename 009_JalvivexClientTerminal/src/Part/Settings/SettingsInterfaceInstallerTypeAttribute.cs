/*
 * Lets a class name the type of its settings interface installer, checking when the attribute is
 * built that the type implements ISettingsInterfaceInstaller; a Windsor-backed factory provides
 * such installers from the container.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Factory;
using Castle.MicroKernel.Registration;
using Castle.Windsor;

namespace Jalvivex.ClientTerminal.Part.Settings
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class SettingsInterfaceInstallerTypeAttribute : Attribute
	{
		readonly Type installerType;

		public Type InstallerType
		{
			get{ return installerType; }
		}

		public SettingsInterfaceInstallerTypeAttribute(Type installerType)
		{
			// A null type also fails IsAssignableFrom and throws, so InstallerType is never null
			// and always implements the installer interface.
			if (!typeof(ISettingsInterfaceInstaller).IsAssignableFrom(installerType))
				throw new InvalidOperationException("SettingsInterfaceInstallerType should implement ISettingsInterfaceInstaller interface!");

			this.installerType = installerType;
		}
	}

	public class WindsorSettingsInterfaceInstallerProvider : WindsorObjectFactory<ISettingsInterfaceInstaller>, ISettingsInterfaceInstallerProvider
	{
		public WindsorSettingsInterfaceInstallerProvider(IWindsorContainer windsorContainer)
			: base(windsorContainer)
		{
		}
	}
}
