using System;

namespace Jalvivex.ClientTerminal.Framework.Manager
{
    /// <summary>
    /// A window manager that also tells whether the current user may open a window type.
    /// </summary>
    public interface IWindowManagerEx : IWindowManager
    {
        bool IsAvailable(Type windowType);
    }
}
