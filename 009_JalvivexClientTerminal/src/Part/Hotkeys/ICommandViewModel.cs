/*
 * Contract for a disposable view model that wraps one event command together with its description
 * text.
 */
using System;

using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;

namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    public interface ICommandViewModel : IDisposable
    {
        string Description { get; }
        IEventCommand EventCommand { get; }
    }
}
