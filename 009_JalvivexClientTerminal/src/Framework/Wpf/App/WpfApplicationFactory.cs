/*
 * Creates the WPF Application subclass named by a JalvivexTheme value's
 * WpfApplicationClassAttribute, set so it keeps running until Shutdown is called explicitly.
 */
namespace Jalvivex.ClientTerminal.Framework.Wpf.App
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Windows;

    using Jalvivex.ClientTerminal.Framework.Wpf.Themes;

    public static class WpfApplicationFactory
    {
        public static Application Create(JalvivexTheme theme)
        {
            var wpfApplicationType = typeof(WpfApplicationClassAttribute);
            // The attribute is read from the enum member named like the value; an undefined
            // numeric value has no such member, so indexing throws before the attribute check.
            var themeAttribute = typeof(JalvivexTheme).GetMember(theme.ToString())[0].GetCustomAttributes(wpfApplicationType, false);

            if (!themeAttribute.Any())
            {
                throw new ArgumentOutOfRangeException("theme", theme, "You must apply " + wpfApplicationType.Name);
            }

            var applicationTypeName = ((WpfApplicationClassAttribute)themeAttribute.First()).WpfApplicationType;
            var application = (Application)Assembly.GetAssembly(applicationTypeName).CreateInstance(applicationTypeName.FullName);
            application.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            return application;
        }
    }
}
