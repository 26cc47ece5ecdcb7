/*
 * A menu entry with a caption, a double sort position and an Execute action.
 */
namespace Jalvivex.ClientTerminal.Framework.Menu.Preset {
    public interface IMenuPreset {
        string Caption { get; set; }
        void Execute();
        bool PutIntoSubmenu { get; set; }
        double ItemPosition { get; set; }
    }
}
