/*
 * Window whose caption can change; CaptionChanged announces this, and WindowType gives its kind as
 * a string.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Manager
{
    public interface IDynamicCaptionWindow
    {
        string Caption { get; }
        string WindowType { get; }
        event EventHandler CaptionChanged;
    }
}
