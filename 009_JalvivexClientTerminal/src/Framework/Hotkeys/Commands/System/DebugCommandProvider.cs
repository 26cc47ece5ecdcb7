/*
 * Groups six debug hotkey commands under one category and registers them with the hotkey manager
 * through the base provider.
 */
namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands.System
{
    /// <summary>
    /// Provides debug commands.
    /// </summary>
    public class DebugCommandProvider : CommandProviderBase
    {
        /// <summary>
        /// Shared category object that CloseWindowCommand, EndUILoopCommand, HangThreadCommand,
        /// OpenWindowDispatcherCommand and ThrowExceptionCommand pass to their base constructors.
        /// </summary>
        public static readonly CommandCategoryInfo CategoryInfo = new CommandCategoryInfo(Strings.T(@"Debug"));

        /// <summary>
        /// Each command arrives already constructed as a dependency and is forwarded unchanged, in
        /// this order, to the base constructor.
        /// </summary>
        public DebugCommandProvider(IHotkeyManager hotkeyManager,
            CloseWindowCommand closeWindowCommand,
            ThrowExceptionCommand throwExceptionCommand,
            EndUILoopCommand endUILoopCommand,
            AbortThreadCommand abortThreadCommand,
            OpenWindowDispatcherCommand openWindowDispatcherCommand,
            HangThreadCommand hangThreadCommand)
            :
                base(hotkeyManager,
                    closeWindowCommand,
                    throwExceptionCommand,
                    endUILoopCommand,
                    abortThreadCommand,
                    openWindowDispatcherCommand,
                    hangThreadCommand
                )
        {
        }
    }
}
