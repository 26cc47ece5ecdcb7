using System;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    /// <summary>
    /// Names the ICommandParametersDisplay type that shows a parameters type in the hotkey list.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
    public class ParametersDisplayTypeAttribute : Attribute
    {
        public ParametersDisplayTypeAttribute(Type displayType)
        {
            this.DisplayType = displayType;
        }

        public Type DisplayType { get; }
    }
}
