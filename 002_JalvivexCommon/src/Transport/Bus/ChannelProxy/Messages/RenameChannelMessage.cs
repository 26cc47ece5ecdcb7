/*
 * Immutable pair of old and new channel names. ToString joins both into one line, and a null name
 * shows as empty text.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Messages
{
    public class RenameChannelMessage
    {
        public RenameChannelMessage(string oldName, string newName)
        {
            this.OldName = oldName;
            this.NewName = newName;
        }

        public string OldName { get; }

        public string NewName { get; }

        public override string ToString()
        {
            return "OldName: " + this.OldName + ", NewName: " + this.NewName;
        }
    }
}
