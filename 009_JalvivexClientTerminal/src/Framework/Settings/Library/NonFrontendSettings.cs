using System;
using System.Windows.Forms;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;
using JetBrains.Annotations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Library
{
  /// <summary>
  /// Backend for a window presenter; its only stored value is the nested window position backend.
  /// It starts as an empty default, so every position value is inherited until set.
  /// </summary>
  [FrontendSettingsType(typeof(WindowPresenterSettings))]
  public class WindowPresenterSettingsBackend : AbstractSettingsBackend, IWindowPresenterSettingsBackend, IWindowPresenterSettings
  {
    [NotNull]
    protected IWindowPositionSettingsBackend windowSettings = WindowPositionSettingsExtensions.CreateDefault();

    public IWindowPositionSettingsBackend WindowSettings
    {
      get { return windowSettings; }
      set { windowSettings = value; }
    }
  }

  [Interceptor(typeof(InpcRollbackInterceptor))]
  public abstract class WindowPresenterSettings : AbstractSettings, IWindowPresenterSettingsFrontend
  {
    [NotNull]
    private readonly WindowPresenterSettingsBackend backend;

    private IWindowPresenterSettingsFrontend parent;
    [NotNull] private IWindowPositionSettingsFrontend windowSettings;

    public WindowPresenterSettings([NotNull] WindowPresenterSettingsBackend backend)
      : base(backend)
    {
      this.backend = backend;

      // The position frontend is only built when the nested backend is the concrete
      // WindowPositionSettingsBackend. Any other implementation leaves windowSettings unassigned
      // here.
      var windowBackend = backend.WindowSettings as WindowPositionSettingsBackend;
      if (windowBackend != null)
      {
        windowSettings = InpcRollbackProxyCreator.Instance.Create<WindowPositionSettings>(windowBackend);
        // Raised after the field is assigned, so subscribers read the new proxy rather than the
        // previous value.
        NotifyPropertyChanged(() => WindowSettings);
      }
    }

    public override ISettings Parent
    {
      get { return base.Parent; }
      set
      {
        // A null value also fails this check, so a parent can be replaced but never cleared.
        if (!(value is IWindowPresenterSettingsFrontend))
        {
          throw new InvalidOperationException("Parent for " + GetType().Name + " must implement " +
                                              typeof(IWindowPresenterSettingsFrontend).Name + " interface.");
        }
        base.Parent = value;
        // The cast always succeeds here because of the check above.
        parent = value as IWindowPresenterSettingsFrontend;

        // Прогоняем сброс и на дочерние, т.к. иначе класс Сеттингов родит бэкенд раньше, чем успеют подписаться на пропсчейнджи и не будет уведомлений, а сам бэкенд не будет знать, что его не нужно сохранять, т.к. он null
        WindowSettings.Parent = parent.WindowSettings;
      }
    }

    /// <summary>
    /// Наследует свойства из WindowPositionSettings если у них не записан бэкенд
    /// </summary>
    public virtual IWindowPositionSettingsFrontend WindowSettings
    {
      get { return windowSettings; }
      set { windowSettings = value; }
    }
  }
}
