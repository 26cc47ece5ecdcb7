/*
 * Gives code that holds only the view access to its view model interface.
 */
namespace Jalvivex.ClientTerminal.Part.NewHighNewLowControl
{
    public interface INewHighNewLowControlView
    {
        INewHighNewLowControlViewModel ViewModel { get; }
    }
}
