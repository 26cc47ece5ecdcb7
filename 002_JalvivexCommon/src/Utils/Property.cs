/*
 * Gets a property's PropertyInfo or name from a lambda such as x => x.Name. Only the outermost
 * member access counts, so x => x.Name.Length yields Length. Field access, or a body wrapped in a
 * conversion (as when a value type is boxed to object), throws ArgumentException.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Jalvivex.Common.Utils
{
    public static class Property
    {
        public static PropertyInfo InfoFor<T, TPropertyType>(Expression<Func<T, TPropertyType>> propertyLambda)
        {
            return FindProperty(propertyLambda.Body);
        }

        public static PropertyInfo InfoFor<TPropertyType>(Expression<Func<TPropertyType>> propertyLambda)
        {
            return FindProperty(propertyLambda.Body);
        }

        public static string NameOf<T, TPropertyType>(Expression<Func<T, TPropertyType>> propertyLambda)
        {
            return FindProperty(propertyLambda.Body).Name;
        }

        public static string NameOf<TPropertyType>(Expression<Func<TPropertyType>> propertyLambda)
        {
            return FindProperty(propertyLambda.Body).Name;
        }

        private static PropertyInfo FindProperty(Expression propertyLambdaBody)
        {
            // The NodeType check guarantees the cast below succeeds. The PropertyInfo cast is null
            // for fields, which then fall through to the throw.
            if (propertyLambdaBody.NodeType == ExpressionType.MemberAccess)
            {
                var memberExpression = ((propertyLambdaBody as MemberExpression).Member as PropertyInfo);
                if (memberExpression != null)
                    return memberExpression;
            }

            throw new ArgumentException("Not a property expression [" + propertyLambdaBody + "]", nameof(propertyLambdaBody));
        }
    }
}
