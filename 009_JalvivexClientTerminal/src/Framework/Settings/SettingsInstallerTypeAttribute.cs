/*
 * Attribute naming the ISettingsInstaller type for a class; it may appear once, subclasses inherit
 * it, and the constructor throws InvalidOperationException for a type that does not implement
 * ISettingsInstaller.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class SettingsInstallerTypeAttribute : Attribute
    {
        private readonly Type installerType;
        public Type InstallerType
        {
            get { return installerType; }
        }

        public SettingsInstallerTypeAttribute(Type installerType)
        {
            if (typeof(ISettingsInstaller).IsAssignableFrom(installerType) == false)
                throw new InvalidOperationException("SettingsInstallerType should implement ISettingsInstaller interface!");
            this.installerType = installerType;
        }
    }
}
