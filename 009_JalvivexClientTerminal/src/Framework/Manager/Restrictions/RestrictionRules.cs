/*
 * Bit flags, one bit each, so rules combine with OR. IsDerbyManager is 36, that is IsDerbyTerminal
 * 32 plus IsManager 4.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Manager.Restrictions
{
    [Flags]
    public enum RestrictionRules
    {
        IsTrader = 1,
        IsStatementsTrader = 2,
        IsManager = 4,
        IsChallenger = 8,
        IsCommonTerminal = 16,
        IsDerbyTerminal = 32,
        IsReal = 64,
        IsDemo = 128,

        IsDerbyManager = IsDerbyTerminal | IsManager
    }
}
