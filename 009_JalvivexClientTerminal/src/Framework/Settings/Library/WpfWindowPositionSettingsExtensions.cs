/*
 * Copies a WPF window's position, size, state, topmost flag and border into an
 * IWindowPositionSettings and back, describing the border in Windows Forms FormBorderStyle terms.
 * Both public methods re-enter themselves on the form's own thread through Invoke when
 * InvokeRequired is true. GetWinFormsBorder turns a WindowStyle plus ResizeMode into a
 * FormBorderStyle for storing and comparing, and SetBorderImpl does the reverse when applying.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Part.Settings.Common;

namespace Jalvivex.ClientTerminal.Framework.Settings.Library
{
    public static class WpfWindowPositionSettingsExtensions
    {
        /// <summary>
        /// Either resize mode that allows resizing picks the sizable variant; for example,
        /// ThreeDBorderWindow with CanMinimize gives Fixed3D, and with CanResizeWithGrip gives
        /// Sizable. Any other WindowStyle throws.
        /// </summary>
        private static FormBorderStyle GetWinFormsBorder(Window window)
        {
            switch (window.WindowStyle)
            {
                case WindowStyle.None:
                    return FormBorderStyle.None;
                case WindowStyle.SingleBorderWindow:
                    return window.ResizeMode == ResizeMode.CanResize || window.ResizeMode == ResizeMode.CanResizeWithGrip
                        ? FormBorderStyle.Sizable
                        : FormBorderStyle.FixedSingle;
                case WindowStyle.ThreeDBorderWindow:
                    return window.ResizeMode == ResizeMode.CanResize || window.ResizeMode == ResizeMode.CanResizeWithGrip
                        ? FormBorderStyle.Sizable
                        : FormBorderStyle.Fixed3D;
                case WindowStyle.ToolWindow:
                    return window.ResizeMode == ResizeMode.CanResize || window.ResizeMode == ResizeMode.CanResizeWithGrip
                        ? FormBorderStyle.SizableToolWindow
                        : FormBorderStyle.FixedToolWindow;
                default:
                    throw new InvalidOperationException("Unknown wpf window stype " + window.WindowStyle);
            }
        }

        private delegate void WindowSettingsDelegate(SettingsAwareWpfWindow form, IWindowPositionSettings settings);

        public static void StoreWindowSettingsTo(
            this SettingsAwareWpfWindow form,
            IWindowPositionSettings settings)
        {
            // When called off the form's thread, the method re-invokes itself with the same
            // arguments through form.Invoke and returns without touching settings in this call.
            if (form.InvokeRequired)
            {
                form.Invoke(new WindowSettingsDelegate(StoreWindowSettingsTo), 10000, form, settings);
                return;
            }

            // Clearing UseDefaultPosition makes a later ApplyWindowSettings use the bounds written
            // below.
            settings.UseDefaultPosition = false;
            var window = (Window) form;
            // When the window is minimized or maximized, RestoreBounds holds the normal-state
            // rectangle, so the stored bounds are the ones the window returns to rather than the
            // maximized or minimized ones.
            if (window.WindowState == WindowState.Normal)
            {
                settings.Top = form.Top;
                settings.Left = form.Left;
                settings.Height = form.Height;
                settings.Width = form.Width;
            }
            else
            {
                settings.Top = form.RestoreBounds.Top;
                settings.Left = form.RestoreBounds.Left;
                settings.Height = form.RestoreBounds.Height;
                settings.Width = form.RestoreBounds.Width;
            }

            // These flags and the state are written only when they differ, so unchanged values are
            // not assigned again; the border is always written.
            if (settings.TopMost != form.Topmost)
                settings.TopMost = form.Topmost;

            if (settings.Visible != form.IsVisible)
                settings.Visible = form.IsVisible;

            settings.BorderStyle = GetWinFormsBorder(window);

            if (settings.State != form.WindowState)
                settings.State = form.WindowState;
        }

        public static void ApplyWindowSettings(
            this SettingsAwareWpfWindow form,
            IWindowPositionSettings settings)
        {
            if (form.InvokeRequired)
            {
                form.Invoke(new WindowSettingsDelegate(ApplyWindowSettings), 10000, form, settings);
                return;
            }

            // Stored bounds and border are applied only when the settings are not marked as
            // default; state and topmost below are applied in every case, after the bounds.
            if (!settings.UseDefaultPosition)
            {
                if (!form.Top.Equals(settings.Top))
                    form.Top = settings.Top;

                if (!form.Left.Equals(settings.Left))
                    form.Left = settings.Left;

                if (!form.Height.Equals(settings.Height))
                    form.Height = settings.Height;

                if (!form.Width.Equals(settings.Width))
                    form.Width = settings.Width;

                // Forms with a custom border or custom chrome keep their own style; otherwise the
                // border is changed only when the current mapping differs from the stored one.
                if (!form.CustomBorder  && !form.HasCustomChrome && GetWinFormsBorder(form) != settings.BorderStyle)
                    form.SetBorder(settings.BorderStyle);
            }

            if (form.WindowState != settings.State)
                form.WindowState = settings.State;

            if (form.Topmost != settings.TopMost)
                form.Topmost = settings.TopMost;
        }

        /// <summary>
        /// Width and Height are captured before the style change and written back after it, so the
        /// window keeps its outer size while its border changes.
        /// </summary>
        private static void SetBorder(this Manager.Views.Wpf.ManagedWpfViewBase form, FormBorderStyle borderStyle)
        {
            var size = new Size(form.Width, form.Height);
            form.SetBorderImpl(borderStyle);
            if (borderStyle == FormBorderStyle.None)
                form.Padding = new Thickness(0);
            else
                form.Padding = new Thickness(0);
            
            form.Width = size.Width;
            form.Height = size.Height;
        }

        /// <summary>
        /// Inverse of GetWinFormsBorder: fixed styles get CanMinimize, sizable ones get CanResize,
        /// and None gets NoResize. Sizable maps to ThreeDBorderWindow, which GetWinFormsBorder
        /// reads back as Sizable, so a stored value round-trips. FixedDialog, which
        /// GetWinFormsBorder never produces, throws ArgumentException.
        /// </summary>
        private static void SetBorderImpl(this Manager.Views.Wpf.ManagedWpfViewBase form, FormBorderStyle borderStyle)
        {
            switch (borderStyle)
            {
                case FormBorderStyle.Fixed3D:
                    form.WindowStyle = WindowStyle.ThreeDBorderWindow;
                    form.ResizeMode = ResizeMode.CanMinimize;
                    break;
                case FormBorderStyle.FixedDialog:
                    throw new ArgumentException("Unsupported FormBorderStyle " + borderStyle, "borderStyle");
                case FormBorderStyle.FixedSingle:
                    form.WindowStyle = WindowStyle.SingleBorderWindow;
                    form.ResizeMode = ResizeMode.CanMinimize;
                    break;
                case FormBorderStyle.FixedToolWindow:
                    form.WindowStyle = WindowStyle.ToolWindow;
                    form.ResizeMode = ResizeMode.CanMinimize;
                    break;
                case FormBorderStyle.None:
                    form.WindowStyle = WindowStyle.None;
                    form.ResizeMode = ResizeMode.NoResize;
                    break;
                case FormBorderStyle.Sizable:
                    form.WindowStyle = WindowStyle.ThreeDBorderWindow;
                    form.ResizeMode = ResizeMode.CanResize;
                    break;
                case FormBorderStyle.SizableToolWindow:
                    form.WindowStyle = WindowStyle.ToolWindow;
                    form.ResizeMode = ResizeMode.CanResize;
                    break;
                default:
                    throw new InvalidOperationException("Unknown FormBorderStyle " + borderStyle);
            }
        }
    }
}
