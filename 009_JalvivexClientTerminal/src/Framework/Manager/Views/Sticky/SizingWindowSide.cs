/*
 * Names the window edge or corner being resized; backed by uint, with All as the zero default.
 */
namespace Jalvivex.ClientTerminal.Framework.Manager.Views.Sticky {
    public enum SizingWindowSide : uint {
        All = 0,
        Left = 1,
        Right = 2,
        Top = 3,
        TopLeft = 4,
        TopRight = 5,
        Bottom = 6,
        BottomLeft = 7,
        BottomRight = 8
    }
}
