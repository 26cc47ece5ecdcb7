/*
 * Front or Back block of a segmented collection; Front is the zero default.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting {
    public enum DefaultCollectionBlock {
        Front,
        Back,
    }
}
