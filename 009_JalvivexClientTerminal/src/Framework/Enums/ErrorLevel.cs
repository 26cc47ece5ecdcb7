/*
 * Three levels in rising order, None, Warning and Error, with implicit values 0, 1 and 2.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Enums
{
    public enum ErrorLevel 
    {
        None,
        Warning,
        Error
    }
}
