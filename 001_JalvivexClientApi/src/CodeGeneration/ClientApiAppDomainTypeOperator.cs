/*
 * Delegate shapes for calling an instance method, reading a property and writing a property on an
 * untyped target object.
 */
namespace Jalvivex.ClientApi.CodeGeneration
{
    public delegate object InstanceMethodDelegate(object target, params object[] parameters);
    public delegate object PropertyGetterDelegate(object target);
    public delegate void PropertySetterDelegate(object target, object parameter);
}
