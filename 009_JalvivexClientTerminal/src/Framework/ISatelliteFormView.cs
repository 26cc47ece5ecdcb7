/*
 * A secondary form that can be shown and raises Closed when it closes.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework
{
    public interface ISatelliteFormView
    {
        void Show();
        event EventHandler Closed;
    }
}
