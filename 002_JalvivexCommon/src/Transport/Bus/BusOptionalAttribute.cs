/*
 * Marker attribute for classes, at most once per class, inherited by subclasses.
 */
using System;

namespace Jalvivex.Common.Transport.Bus
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class BusOptionalAttribute : Attribute
    {
        public BusOptionalAttribute() { }
    }
}
