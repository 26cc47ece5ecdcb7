/*
 * Builds a NetSparkle registry-backed configuration for the reference assembly and, when a version
 * is supplied, reports that version as the installed one.
 */
namespace Jalvivex.ClientTerminal.Framework.Updates
{
    using System;

    using NetSparkle;

    public class CustomSparkleConfiguration : NetSparkleRegistryConfiguration
    {
        public CustomSparkleConfiguration(string referenceAssembly, Version version)
            : base(referenceAssembly)
        {
            // if current version is not null - use that
            if (version != null)
            {
                InstalledVersion = version.ToString();
            }
        }
    }
}
