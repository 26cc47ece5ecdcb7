/*
 * Callbacks for the form's load and for a request to activate the view.
 */
namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    public interface IPositionsFormObserver
    {
        void HandleLoaded();
        void ActivateView();
    }
}
