/*
 * Extends the NetSparkle updater so that its installer command first runs the quiet uninstall
 * command of an installed bundle, then installs the downloaded MSI passively. The bundle is found
 * in the registry by its upgrade code. When the constructor gets a version, it replaces the base
 * configuration with a CustomSparkleConfiguration built from the reference assembly and that
 * version.
 */
using System;
using System.Drawing;
using Microsoft.Win32;
using NetSparkle;
using NetSparkle.Interfaces;

namespace Jalvivex.ClientTerminal.Framework.Updates
{
    public class CustomNetSparkle : Sparkle
    {
        // path in the registry where uninstall keys are stored
        private const string Win32Path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string Win64Path = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";


        public CustomNetSparkle(string appcastUrl, Icon applicationIcon, string referenceAssembly, INetSparkleUIFactory factory, Version overrideVersion)
            : base(appcastUrl, applicationIcon, referenceAssembly, factory)
        {
            // With a null version, the configuration set up by the base constructor is kept.
            if (overrideVersion != null)
            {
                Configuration = new CustomSparkleConfiguration(referenceAssembly, overrideVersion);
            }
        }


        /// <summary>
        /// Builds a two-step command. With a matching bundle, the result is its quiet uninstall
        /// string, a newline, then msiexec /passive /i with the quoted file name. With no match,
        /// only the msiexec line is returned.
        /// </summary>
        protected override string GetInstallerCommand(string downloadFileName)
        {
            string uninstallStr = GetUninstallString("88C31FFB-A18A-4DC3-9B2D-F7B87CECF456");
            if (uninstallStr != null)
            {
                uninstallStr += "\n";
            }
            else
            {
                uninstallStr = "";
            }
            return uninstallStr + "msiexec /passive /i \"" + downloadFileName + "\"";
        }

        private static string GetUninstallString(string searchedCode)
        {
            // Braces and upper case are added here, and each stored value is upper-cased before
            // the compare, so letter case never decides a match.
            searchedCode = '{' + searchedCode + '}';
            searchedCode = searchedCode.ToUpper();

            RegistryKey AppsWinRegistry = Registry.LocalMachine.OpenSubKey(Win32Path);
            if (AppsWinRegistry != null)
            {
                AppsWinRegistry = Registry.LocalMachine.OpenSubKey(Win64Path);
            }
            if (AppsWinRegistry == null)
            {
                return null;
            }

            string[] apps = AppsWinRegistry.GetSubKeyNames();

            foreach (string currKey in apps)
            {
                RegistryKey appReg = AppsWinRegistry.OpenSubKey(currKey);
                // Subkeys that cannot be opened are skipped, and the search goes on.
                if (appReg == null)
                {
                    continue;
                }

                // Only the first entry of the multi-string BundleUpgradeCode value is compared.
                // The first matching key wins, and its QuietUninstallString is returned, which may
                // itself be null.
                var bundleUpgradeCode = (string[])appReg.GetValue("BundleUpgradeCode");
                if (bundleUpgradeCode != null &&
                    bundleUpgradeCode.Length > 0 && !string.IsNullOrEmpty(bundleUpgradeCode[0]) &&
                    bundleUpgradeCode[0].ToUpper() == searchedCode)
                {
                    return (string)appReg.GetValue("QuietUninstallString");
                }
            }

            return null;
        }
    }
}
