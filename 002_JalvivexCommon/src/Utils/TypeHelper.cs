/*
 * Collects the public instance methods of a type and of every interface it inherits, directly or
 * indirectly. It walks the interface graph breadth-first, visits each type once, and removes
 * duplicate methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Jalvivex.Common.Utils
{
    public static class TypeHelper
    {
        public static MethodInfo[] GetHierarchyMethods(this Type type)
        {
            var methods = new List<MethodInfo>();

            // The visited list starts with the type itself, so an interface reached through
            // several paths is queued only once.
            var addedInterfaces = new List<Type>() { type };
            var todoInterfaces = new Queue<Type>();
            todoInterfaces.Enqueue(type);

            while (todoInterfaces.Count > 0)
            {
                var ti = todoInterfaces.Dequeue();
                foreach (var newInterface in ti.GetInterfaces())
                {
                    if (!addedInterfaces.Contains(newInterface))
                    {
                        addedInterfaces.Add(newInterface);
                        todoInterfaces.Enqueue(newInterface);
                    }
                }

                // GetMethods on an interface does not return the methods of its base interfaces,
                // which is why the walk goes through GetInterfaces.
                var newMethods = ti.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy).Where(x => !methods.Contains(x));
                // Each batch is inserted at the front, so methods from interfaces visited later
                // come before those of the starting type in the result.
                methods.InsertRange(0, newMethods);
            }

            return methods.ToArray();
        }
    }
}
