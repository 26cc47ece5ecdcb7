using System.Reflection;

namespace Jalvivex.ClientApi.CodeGeneration
{
    /// <summary>
    /// Delegates that call a member found by reflection on an object whose type is not known at compile time.
    /// </summary>
    public static class DynamicEmitter
    {
        public static PropertyGetterDelegate GetGetterDelegate(PropertyInfo property)
        {
            return target => property.GetValue(target);
        }

        public static InstanceMethodDelegate GetMethodDelegate(MethodInfo method)
        {
            return (target, parameters) => method.Invoke(target, parameters);
        }
    }
}
