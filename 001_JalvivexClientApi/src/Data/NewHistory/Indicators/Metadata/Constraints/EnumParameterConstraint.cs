/*
 * Constraint that accepts only defined members of one enum type, with a default shown by ToString.
 */
using System;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints
{
    public class EnumParameterConstraint : IParameterConstraint
    {
        private readonly Type enumType;
        private readonly object defaultValue;

        public EnumParameterConstraint(Type enumType, object defaultValue)
        {
            this.enumType = enumType;
            this.defaultValue = defaultValue;
        }

        public Type EnumType => enumType;
        public object DefaultValue => defaultValue;

        /// <summary>
        /// The type test runs first, so null, an int or another enum's value returns false without
        /// reaching Enum.IsDefined; a value of the right type with no named member also fails.
        /// </summary>
        public bool CheckValue(object value)
        {
            return enumType.IsInstanceOfType(value) && Enum.IsDefined(enumType, value);
        }

        public override string ToString()
        {
            return string.Format("( enum {0} , default {1} )", enumType.Name, defaultValue);
        }
    }
}
