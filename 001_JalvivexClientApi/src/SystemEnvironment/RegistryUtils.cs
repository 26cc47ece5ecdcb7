/*
 * Reads string values from HKEY_LOCAL_MACHINE in two ways. One substitutes a fallback for a
 * missing, empty or non-string value. The other returns an empty string when the key cannot be
 * opened or the read throws.
 */
using Microsoft.Win32;

namespace Jalvivex.ClientApi.SystemEnvironment
{
    public static class RegistryUtils
    {
        public const string WindowsVersionPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public static string GetHklmStringOrDefault(string path, string key, string fallbackValue)
        {
            var value = Registry.GetValue(Registry.LocalMachine.Name + @"\" + path, key, fallbackValue) as string;
            if(string.IsNullOrEmpty(value))
                return fallbackValue;
            else
                return value;
        }

        public static string GetHklmString(string path, string key)
        {
            try
            {
                var registryKey = Registry.LocalMachine.OpenSubKey(path);
                if (registryKey == null) return "";
                // A missing value yields null here rather than an empty string.
                return (string)registryKey.GetValue(key);
            }
            catch
            {
                return "";
            }
        }
    }
}
