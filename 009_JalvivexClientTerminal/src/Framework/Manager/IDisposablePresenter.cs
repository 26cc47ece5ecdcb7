/*
 * Presenter that is told through HandleViewDestroyed that its view was destroyed.
 */
namespace Jalvivex.ClientTerminal.Framework.Manager
{
    public interface IDisposablePresenter
    {
        void HandleViewDestroyed();
    }
}
