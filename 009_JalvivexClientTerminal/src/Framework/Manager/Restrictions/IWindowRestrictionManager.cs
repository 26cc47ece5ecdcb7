/*
 * Answers whether a window type is available.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Manager.Restrictions
{
    public interface IWindowRestrictionManager
    {
        bool IsAvailable(Type windowType);
    }
}
