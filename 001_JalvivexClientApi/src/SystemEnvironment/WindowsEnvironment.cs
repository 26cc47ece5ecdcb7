/*
 * Gathers descriptive strings about the host system: the installed .NET Framework version, the
 * BIOS manufacturer and version, and a readable operating system name. The framework version is
 * read once from the registry and cached in a static field. The BIOS and OS strings are computed
 * again on every access. The BIOS string comes from a WMI query of Win32_BIOS. The OS string comes
 * from the Windows NT CurrentVersion registry key, with the runtime's OS version string as a
 * fallback.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using Jalvivex.Common.Utils.Extensions;
using Microsoft.Win32;

namespace Jalvivex.ClientApi.SystemEnvironment
{
    public class WindowsEnvironment
    {
        private static DotNetFrameworkInfo dotNetFramework;

        public static DotNetFrameworkInfo DotNetFramework
        {
            get
            {
                // The registry is read on first access only; later calls return the same instance.
                if (dotNetFramework == null)
                {
                    dotNetFramework = new DotNetFrameworkInfo(GetDotNetFrameworkInstalledVersion());
                }
                return dotNetFramework;
            }
        }

        public static string BiosVersion =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? GetWindowsBiosVersion()
                : "Unsupported";

        public static string OsVersion
        {
            get
            {
                try
                {
                    return FriendlyName();
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
        }

        private static string FriendlyName()
        {
            var productName = RegistryUtils.GetHklmString(RegistryUtils.WindowsVersionPath, "ProductName");
            var servicePack = RegistryUtils.GetHklmString(RegistryUtils.WindowsVersionPath, "CSDVersion");

            if (productName != "")
            {
                // Adds the Microsoft prefix only when it is missing and appends the service pack
                // when present. For example, ProductName Windows 7 Professional with CSDVersion
                // Service Pack 1 gives Microsoft Windows 7 Professional Service Pack 1.
                return (productName.StartsWith("Microsoft") ? "" : "Microsoft ")
                       + productName
                       + (servicePack != "" ? " " + servicePack : "");
            }
            
            // Reached when the ProductName lookup returns an empty string, which includes a key
            // that cannot be opened or a read that failed.
            return Environment.OSVersion.VersionString;
        }

        static string GetDotNetFrameworkInstalledVersion()
        {
            return GetDotNetFrameworkInstalledVersion45AndLater() ?? "earlier than 4.5";
        }

        static string GetDotNetFrameworkInstalledVersion45AndLater()
        {
            // Requests the 64-bit registry view explicitly, so a 32-bit process on 64-bit Windows
            // does not read the redirected 32-bit view.
            using(RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                .OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    int releaseKey = (int)ndpKey.GetValue("Release");

                    // Thresholds are checked from highest to lowest and the first one met wins: a
                    // Release of 394300 fails 394802 but meets 394254, giving 4.6.1.
                    if (releaseKey >= 394802)
                        return "4.6.2 or later";
                    if (releaseKey >= 394254)
                        return "4.6.1";
                    if (releaseKey >= 393295)
                        return "4.6";
                    if (releaseKey >= 379893)
                        return "4.5.2";
                    if (releaseKey >= 378675)
                        return "4.5.1";
                    if (releaseKey >= 378389)
                        return "4.5";
                }

                // Null covers a missing key, a missing Release value or a Release below 378389,
                // and it makes the caller report earlier than 4.5.
                return null;
            }
        }

        private static string GetWindowsBiosVersion()
        {
            var biosAndVersion = new List<string>();
            const string temporaryNoData = "NoData";
            using (var win32Bios = new ManagementClass("Win32_BIOS"))
            using (var win32BiosInstances = win32Bios.GetInstances())
                foreach (var win32BiosObject in win32BiosInstances)
                {
                    if(win32BiosObject == null) continue;
                    var manufacturer = temporaryNoData;
                    var smbiosBiosVersion = temporaryNoData;

                    var manufacturerProp = win32BiosObject.Properties["Manufacturer"];
                    if (manufacturerProp != null && manufacturerProp.Value != null)
                    {
                        manufacturer = manufacturerProp.Value.ToString();
                    }
                    var smbiosBiosVersionProp = win32BiosObject.Properties["SMBIOSBIOSVersion"];
                    if (smbiosBiosVersionProp != null && smbiosBiosVersionProp.Value != null)
                    {
                        smbiosBiosVersion = smbiosBiosVersionProp.Value.ToString();
                    }

                    // Each BIOS instance contributes one manufacturer - version entry, with NoData
                    // in place of an absent or null property. The entries are then joined with
                    // semicolons.
                    biosAndVersion.Add(new[] { manufacturer, smbiosBiosVersion }.SafeJoin(" - "));
                }
            return biosAndVersion.SafeJoin("; ");
        }
    }
}
