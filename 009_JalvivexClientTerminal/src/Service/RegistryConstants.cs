/*
 * Registry subkey paths under SOFTWARE for two applications, kept as named constants.
 */
using Microsoft.Win32;
using SysReg = Microsoft.Win32.RegistryKey;

namespace Jalvivex.ClientTerminal.Service
{
    public static class RegistryConstants
    {
        public const string DerbyApplicationPath = @"SOFTWARE\LorveFen\Derby";
        public const string JalvivexApplicationPath = @"SOFTWARE\LorveFen\Jalvivex";
    }
}
