/*
 * For UI that takes a text filter. SetFilter is marked IsAsync and its string must not be null.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using JetBrains.Annotations;

namespace Jalvivex.ClientTerminal.Framework.Filter
{
    public interface IFilterableUI
    {
        [IsAsync]
        void SetFilter([NotNull] string filter);
    }
}
