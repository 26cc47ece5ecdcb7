/*
 * Event-specific form of the editor attribute that only forwards the editor type and dependency
 * property name to its base.
 */
using Jalvivex.ClientTerminal.Part.Hotkeys.EventEditors;
using System;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Events
{
    public class EventEditorInterfaceAttribute : EditorInterfaceAttribute
    {
        public EventEditorInterfaceAttribute(Type editorType, String dependencyPropertyName) : base(editorType, dependencyPropertyName) { }
    }
}
