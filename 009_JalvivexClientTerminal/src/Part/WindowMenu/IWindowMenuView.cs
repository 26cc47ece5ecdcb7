/*
 * Pairs a menu view that attaches to a WindowMenuModel with constants naming four top-level menus,
 * each paired with a numeric position from 1 to 4.
 */
namespace Jalvivex.ClientTerminal.Part.WindowMenu
{
    public interface IWindowMenuView
    {
        void Attach(WindowMenuModel model);
    }

    public static class MenuValues
    {
        public const string SessionMenuName = "T(_Session)";
        public const double SessionMenuPosition = 1;

        public const string LayoutsMenuName = "T(_Layouts)";
        public const double LayoutsMenuPosition = 2;

        public const string WindowsMenuName = "T(_Windows)";
        public const double WindowsMenuPosition = 3;

        public const string HelpMenuName = "T(_Help)";
        public const double HelpMenuPosition = 4;
    }
}
