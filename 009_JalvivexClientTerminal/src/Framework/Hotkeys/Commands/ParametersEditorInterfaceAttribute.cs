namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    /// <summary>
    /// Marks an interface editor type, which doesn't inherit IInterfaceEditor.
    /// Should only be used for <see cref="ICommandParameters" />.
    /// </summary>
    public class ParametersEditorInterfaceAttribute : EditorInterfaceAttribute
    {
        /// <summary>
        /// Passes the editor type and dependency property name straight to the base attribute; this
        /// subclass only narrows where the marker applies.
        /// </summary>
        public ParametersEditorInterfaceAttribute(
            global::System.Type editorType, string dependencyPropertyName)
            : base(editorType, dependencyPropertyName)
        {
        }
    }
}
