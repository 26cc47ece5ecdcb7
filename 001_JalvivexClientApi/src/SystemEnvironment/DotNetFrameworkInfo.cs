/*
 * Wraps a .NET Framework version description supplied at construction and exposes it read-only
 * through InstalledVersion.
 */
namespace Jalvivex.ClientApi.SystemEnvironment
{
    public class DotNetFrameworkInfo
    {
        private readonly string installedVersion;

        public DotNetFrameworkInfo(string installedVersion)
        {
            this.installedVersion = installedVersion;
        }

        public string InstalledVersion
        {
            get { return installedVersion; }
        }
    }
}
