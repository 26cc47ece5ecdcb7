namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    /// <summary>
    /// Marks the parameters a binding hands to its command; a command names the type it expects
    /// through IEventCommand.ParametersType.
    /// </summary>
    public interface ICommandParameters
    {
    }
}
