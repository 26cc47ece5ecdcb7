using System.Drawing;
using System.Windows.Forms;

namespace Jalvivex.ClientTerminal.Properties
{
    /// <summary>
    /// Resources the code reads; the repository holds no image files, so the terminal's icon is the one of its program file.
    /// </summary>
    internal static class Resources
    {
        public static Icon Jalvivex => Icon.ExtractAssociatedIcon(Application.ExecutablePath) ?? SystemIcons.Application;
    }
}
