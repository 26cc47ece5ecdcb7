/*
 * Settings-aware trader parameters edit window. It exposes the concrete edit control view and form
 * view model types rather than interfaces.
 */
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Part.TraderParametersEditControl;

namespace Jalvivex.ClientTerminal.Part.TraderParametersEditForm {
  public interface ITraderParametersEditFormView : IWindowView, IWindowOperations, IActivatableView, IHotkeySource, ISettingsAwareForm {
    TraderParametersEditControlView EditControl { get; }
    TraderParametersEditFormViewModel ViewModel { get; }
  }
}
