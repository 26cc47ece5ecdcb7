using System.Windows.Forms;

namespace Jalvivex.ClientTerminal.Framework.Settings.Library {
    /// <summary>
    /// Position, size, state and look of a window.
    /// </summary>
    public interface IWindowPositionSettings {
        bool TopMost { get; set; }
        double Top { get; set; }
        double Left { get; set; }
        double Height { get; set; }
        double Width { get; set; }
        FormWindowState State { get; set; }
        bool Visible { get; set; }
        FormBorderStyle BorderStyle { get; set; }
        bool UseDefaultPosition { get; set; }
    }

    public interface IWindowPositionSettingsFrontend : IWindowPositionSettings, ISettings {
    }

    /// <summary>
    /// Settings of a window presenter; the backend and frontend views add their WindowSettings.
    /// </summary>
    public interface IWindowPresenterSettings {
    }
}
