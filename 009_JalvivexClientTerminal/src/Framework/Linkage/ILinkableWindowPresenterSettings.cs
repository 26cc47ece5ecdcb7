/*
 * Link settings of a window presenter: the link id and its color.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    public interface ILinkableWindowPresenterSettings
    {
        string LinkId { get; set; }
        StorableColor LinkColor { get; set; }
    }
}
