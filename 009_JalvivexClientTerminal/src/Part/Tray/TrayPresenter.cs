/*
 * Presents the tray window as a managed presenter. Its constructor builds a TrayContentManager on
 * the view, which discovers the tray contents and connects them to this view. The caption is a
 * constant empty string, and the window type is the constant "Tray".
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Tray
{
    public class TrayPresenter : ManagedPresenterBase
    {
        private readonly ITrayView _view;
        private readonly TrayContentManager _contentManager;

        public TrayPresenter(ITrayView view, IHotkeyManager hotkeyManager, Dictionary<string, object> parameters = null)
            : base(view, parameters, hotkeyManager)
        {
            _view = view;
            _contentManager = new TrayContentManager(_view);
        }

        public override object[] Additional
        {
            // Returns a new array holding only the view on each read.
            get { return new object[] { _view }; }
        }

        public override event EventHandler CaptionChanged;

        public override string Caption
        {
            get { return string.Empty; }
        }

        public override string WindowType
        {
            get { return "Tray"; }
        }

        /// <summary>
        /// Returns true for any parameters, including null, so every comparison treats this
        /// presenter as the same window.
        /// </summary>
        public override bool IsSame(Dictionary<string, object> parameters)
        {
            return true;
        }
    }
}
