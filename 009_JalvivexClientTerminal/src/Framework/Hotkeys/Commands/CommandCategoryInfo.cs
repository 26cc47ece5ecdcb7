namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    public class CommandCategoryInfo : ICommandCategoryInfo
    {
        public CommandCategoryInfo(string caption)
        {
            // The caption is stored as given; null or empty is not rejected here.
            this.Caption = caption;
        }

        public string Caption { get; }
    }
}
