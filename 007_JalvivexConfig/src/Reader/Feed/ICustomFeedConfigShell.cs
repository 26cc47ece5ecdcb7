/*
 * Takes an ICustomFeedConfig, whose ShellType property refers to a shell type.
 */
namespace Jalvivex.Config.Reader.Feed
{
    public interface ICustomFeedConfigShell
    {
        void Install(ICustomFeedConfig config);
    }
}
