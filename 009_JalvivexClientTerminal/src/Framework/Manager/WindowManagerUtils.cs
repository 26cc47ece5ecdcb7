/*
 * Reads a public property by name through reflection, such as from an anonymous object, returning
 * null for a null object or an unknown property name.
 */
namespace Jalvivex.ClientTerminal.Framework.Manager
{
    public static class WindowManagerUtils
    {
        // Horrible perfomance
        public static object GetAnonymousObjectProperty(object obj, string name)
        {
            if (obj == null) {
                return null;
            }

            System.Reflection.PropertyInfo propertyInfo = obj.GetType().GetProperty(name);
            if (propertyInfo == null) {
                return null;
            }

            return propertyInfo.GetGetMethod().Invoke(obj, null);
        }
    }
}
