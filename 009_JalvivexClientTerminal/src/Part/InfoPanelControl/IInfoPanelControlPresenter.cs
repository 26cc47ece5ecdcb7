/*
 * Presenter of the info panel control. It can be pointed at a new link and given frontend
 * settings, and it is disposable through IDisposablePresenter.
 */
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Part.InfoPanelControl
{
    public interface IInfoPanelControlPresenter: IDisposablePresenter
    {
        void SetLink(LinkInfo newLinkInfo);
        void ApplySettings(IInfoPanelControlSettingsFrontend infoPanelControlSettings);
    }
}
