/*
 * The form's observer, reduced here to a read-only caption.
 */
namespace Jalvivex.ClientTerminal.Part.NewHighNewLowForm
{
    public interface INewHighNewLowFormObserver
    {
        string Caption { get; }
    }
}
