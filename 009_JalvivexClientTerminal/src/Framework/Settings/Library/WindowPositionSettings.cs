/*
 * Keeps window placement and appearance values in a backend that pairs each value with a HasValue
 * flag, and exposes them through an abstract frontend that falls back to a parent frontend while a
 * flag is unset. Setting a frontend property writes the backend value and raises its flag, so from
 * then on the own value wins even if it equals the default. Reading checks the own flag first,
 * then the parent, then a fixed default. The Parent setter accepts only an
 * IWindowPositionSettingsFrontend, and CreateDefault hands out a fresh backend with every flag
 * still false.
 */
using System;
using System.Windows.Forms;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;
using JetBrains.Annotations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Library
{
  /// <summary>
  /// Plain storage with no fallback logic. A value here counts only when its matching HasValue flag
  /// is true, because the frontend ignores the raw field otherwise.
  /// </summary>
  [FrontendSettingsType(typeof(WindowPositionSettings))]
  public class WindowPositionSettingsBackend : AbstractSettingsBackend, IWindowPositionSettingsBackend
  {
    protected bool topMost;
    protected double top;
    protected double left;
    protected double height;
    protected double width;
    protected FormWindowState state;

    public bool TopMost
    {
      get { return topMost; }
      set { topMost = value; }
    }

    /// <summary>
    /// False by default and set only by the frontend setter, so a freshly created backend inherits
    /// every value from its parent.
    /// </summary>
    public bool TopMostHasValue { get; set; }

    public double Top
    {
      get { return top; }
      set { top = value; }
    }

    public bool TopHasValue { get; set; }

    public double Left
    {
      get { return left; }
      set { left = value; }
    }

    public bool LeftHasValue { get; set; }

    public double Height
    {
      get { return height; }
      set { height = value; }
    }

    public bool HeightHasValue { get; set; }

    public double Width
    {
      get { return width; }
      set { width = value; }
    }

    public bool WidthHasValue { get; set; }

    public FormWindowState State
    {
      get { return state; }
      set { state = value; }
    }

    public bool StateHasValue { get; set; }

    /// <summary>
    /// This initializer, like the ones for borderStyle and useDefaultPosition, only fills the raw
    /// field. Until VisibleHasValue is set, the frontend reads from the parent or its own default
    /// instead.
    /// </summary>
    protected bool visible = true;

    public bool Visible
    {
      get { return visible; }
      set { visible = value; }
    }

    public bool VisibleHasValue { get; set; }

    protected FormBorderStyle borderStyle = FormBorderStyle.Sizable;

    public FormBorderStyle BorderStyle
    {
      get { return borderStyle; }
      set { borderStyle = value; }
    }

    public bool BorderStyleHasValue { get; set; }

    protected bool useDefaultPosition = true;

    public bool UseDefaultPosition
    {
      get { return useDefaultPosition; }
      set { useDefaultPosition = value; }
    }

    public bool UseDefaultPositionHasValue { get; set; }
  }

  [Interceptor(typeof(InpcRollbackInterceptor))]
  public abstract class WindowPositionSettings : AbstractSettings, IWindowPositionSettingsFrontend
  {
    [NotNull]
    private readonly WindowPositionSettingsBackend backend;

    /// <summary>
    /// Typed copy of Parent used by every getter. While it is null, getters return the built-in
    /// defaults.
    /// </summary>
    private IWindowPositionSettingsFrontend parent;

    public WindowPositionSettings([NotNull] WindowPositionSettingsBackend backend)
      : base(backend)
    {
      this.backend = backend;
    }

    /// <summary>
    /// Null also fails the `is` check, so assigning null throws instead of clearing the parent.
    /// </summary>
    public override ISettings Parent
    {
      get { return base.Parent; }
      set
      {
        if (!(value is IWindowPositionSettingsFrontend))
        {
          throw new InvalidOperationException("Parent for " + GetType().Name + " must implement " +
                                              typeof(IWindowPositionSettingsFrontend).Name + " interface.");
        }
        base.Parent = value;
        parent = value as IWindowPositionSettingsFrontend;
      }
    }

    /// <summary>
    /// If the parent is itself a WindowPositionSettings, the lookup keeps climbing its chain until
    /// a level with the flag set is found.
    /// </summary>
    public virtual bool TopMost
    {
      get
      {
        if (backend.TopMostHasValue)
        {
          return backend.TopMost;
        }
        // With no own value and no parent this yields false. With a parent it yields whatever the
        // parent reports.
        return parent != null && parent.TopMost;
      }
      set
      {
        backend.TopMost = value;
        backend.TopMostHasValue = true;
      }
    }

    /// <summary>
    /// Example: child unset and parent Top = 120 gives 120. After the child is set to Top = 0 it
    /// returns 0, because TopHasValue is now true.
    /// </summary>
    public virtual double Top
    {
      get
      {
        if (backend.TopHasValue)
        {
          return backend.Top;
        }
        if (parent != null)
        {
          return parent.Top;
        }
        return 0;
      }
      set
      {
        backend.Top = value;
        backend.TopHasValue = true;
      }
    }

    public virtual double Left
    {
      get
      {
        if (backend.LeftHasValue)
        {
          return backend.Left;
        }
        if (parent != null)
        {
          return parent.Left;
        }
        return 0;
      }
      set
      {
        backend.Left = value;
        backend.LeftHasValue = true;
      }
    }

    public virtual double Height
    {
      get
      {
        if (backend.HeightHasValue)
        {
          return backend.Height;
        }

        if (parent != null)
        {
          return parent.Height;
        }
        return 0;
      }
      set
      {
        backend.Height = value;
        backend.HeightHasValue = true;
      }
    }

    public virtual double Width
    {
      get
      {
        if (backend.WidthHasValue)
        {
          return backend.Width;
        }
        if (parent != null)
        {
          return parent.Width;
        }
        return 0;
      }
      set
      {
        backend.Width = value;
        backend.WidthHasValue = true;
      }
    }

    public virtual FormWindowState State
    {
      get
      {
        if (backend.StateHasValue)
        {
          return backend.State;
        }
        if (parent != null)
        {
          return parent.State;
        }
        return FormWindowState.Normal;
      }
      set
      {
        backend.State = value;
        backend.StateHasValue = true;
      }
    }

    public virtual bool Visible
    {
      // Unlike TopMost, the default without a parent is true, matching the backend initializer.
      get { return backend.VisibleHasValue ? backend.Visible : (parent == null || parent.Visible); }
      set
      {
        backend.Visible = value;
        backend.VisibleHasValue = true;
      }
    }

    public virtual FormBorderStyle BorderStyle
    {
      get
      {
        if (backend.BorderStyleHasValue)
        {
          return backend.BorderStyle;
        }
        if (parent != null)
        {
          return parent.BorderStyle;
        }
        // Sizable is the default, the same value the backend field is initialized to.
        return FormBorderStyle.Sizable;
      }
      set
      {
        backend.BorderStyle = value;
        backend.BorderStyleHasValue = true;
      }
    }

    public virtual bool UseDefaultPosition
    {
      // Defaults to true without a parent, like Visible.
      get { return backend.UseDefaultPositionHasValue ? backend.UseDefaultPosition : (parent == null || parent.UseDefaultPosition); }
      set
      {
        backend.UseDefaultPosition = value;
        backend.UseDefaultPositionHasValue = true;
      }
    }
  }

  /// <summary>
  /// The backend it returns has no HasValue flags set, so a frontend built on it inherits
  /// everything from its parent.
  /// </summary>
  public static class WindowPositionSettingsExtensions
  {
    public static WindowPositionSettingsBackend CreateDefault()
    {
      return new WindowPositionSettingsBackend();
    }
  }
}
