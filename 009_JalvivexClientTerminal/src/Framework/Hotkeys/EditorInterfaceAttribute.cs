/*
 * Base attribute that links a type to a WPF editor control and to the name of one property on that
 * control, checking both when the attribute is constructed. The constructor rejects null
 * arguments, an editor type that does not derive from Control, and a property name that the editor
 * type does not expose; the checked values are then exposed read-only.
 */
using System;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Enum,
        AllowMultiple = false, Inherited = false)]
    public abstract class EditorInterfaceAttribute : Attribute
    {
        private readonly Type editorType;
        private readonly string dependencyPropertyName;

        public EditorInterfaceAttribute(Type editorType, string dependencyPropertyName)
        {
            if (editorType == null)
            {
                throw new ArgumentNullException(nameof(editorType));
            }
            if (dependencyPropertyName == null)
            {
                throw new ArgumentNullException(nameof(dependencyPropertyName));
            }
            if (!typeof(Control).IsAssignableFrom(editorType))
            {
                throw new InvalidOperationException(this.GetType().Name + " supports only System.Windows.Controls.Control-derived control types");
            }
            // GetProperty matches only public properties by exact, case-sensitive name, so a
            // non-public or differently cased property is rejected here.
            if (editorType.GetProperty(dependencyPropertyName) == null)
            {
                throw new InvalidOperationException("There's no property named " + dependencyPropertyName + " in type " + editorType.Name);
            }

            this.editorType = editorType;
            this.dependencyPropertyName = dependencyPropertyName;
        }

        public Type EditorType => this.editorType;
        public string DependencyPropertyName => this.dependencyPropertyName;
    }
}
