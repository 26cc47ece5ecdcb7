/*
 * Source of raised events. Each handler receives the generator itself along with the event
 * arguments.
 */
namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Events
{
    public delegate void RaisedEventHandler(IEventGenerator sender, RaisedEventArgs args);

    public interface IEventGenerator
    {
        event RaisedEventHandler EventRaised;
    }
}
