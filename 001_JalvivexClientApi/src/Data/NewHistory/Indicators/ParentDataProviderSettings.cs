/*
 * Holds a parent provider's type and settings as one immutable value, so that a derived provider
 * can name the provider it reads from. The pair can then be compared, hashed and used as a key.
 * Both values are checked for null once in the constructor. They are exposed as named properties
 * and also through the explicit IDataProviderParameters members, which return the same fields.
 * Equality is by value: two instances are equal when both the type and the settings compare equal.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators
{
    using System;
    using Jalvivex.Common.Data.Generic.Provider;

    public class ParentDataProviderSettings
        : IDataProviderSettings
        , IDataProviderParameters
        , IEquatable<ParentDataProviderSettings>
    {
        private readonly Type parentProviderType;

        private readonly IDataProviderSettings parentProviderSettings;

        public ParentDataProviderSettings(
            Type parentProviderType, 
            IDataProviderSettings parentProviderSettings)
        {
            if (parentProviderType == null)
            {
                throw new ArgumentNullException("parentProviderType");
            }
            if (parentProviderSettings == null)
            {
                throw new ArgumentNullException("parentProviderSettings");
            }

            this.parentProviderType = parentProviderType;
            this.parentProviderSettings = parentProviderSettings;
        }

        /// <summary>
        /// Copies Type and Settings from any IDataProviderParameters, so a null member still throws
        /// through the main constructor's checks.
        /// </summary>
        public ParentDataProviderSettings(IDataProviderParameters parameters)
            : this(parameters.Type, parameters.Settings)
        {   
        }

        public Type ParentProviderType
        {
            get { return this.parentProviderType; }
        }

        public IDataProviderSettings ParentProviderSettings
        {
            get { return this.parentProviderSettings; }
        }

        /// <summary>
        /// This member is visible only through an IDataProviderParameters reference, so an instance
        /// can be passed back to the second constructor to build an equal copy.
        /// </summary>
        Type IDataProviderParameters.Type
        {
            get { return this.parentProviderType; }
        }

        IDataProviderSettings IDataProviderParameters.Settings
        {
            get { return this.parentProviderSettings; }
        }

        public bool Equals(ParentDataProviderSettings other)
        {
            // ReSharper disable once PossibleNullReferenceException
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Both fields are compared with the static object.Equals, so the settings type's own
            // Equals override decides whether two parents match.
            return Equals(this.parentProviderType, other.parentProviderType) && Equals(this.parentProviderSettings, other.parentProviderSettings);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact type check makes an instance of a derived class never equal to a base
            // instance, which keeps Equals symmetric.
            if (obj.GetType() != typeof(ParentDataProviderSettings))
            {
                return false;
            }
            return this.Equals(obj as ParentDataProviderSettings);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply by 397 wrap on overflow instead of throwing. Neither
            // field can be null here because the constructor rejects null, and the hash uses the
            // same two fields as Equals, so equal instances hash alike.
            unchecked
            {
                // ReSharper disable once PossibleNullReferenceException
                return (this.parentProviderSettings.GetHashCode()*397) ^ this.parentProviderType.GetHashCode();
            }
        }

        /// <summary>
        /// The static object.Equals treats two nulls as equal and one null as unequal before it
        /// calls the virtual Equals(object).
        /// </summary>
        public static bool operator ==(ParentDataProviderSettings left, ParentDataProviderSettings right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ParentDataProviderSettings left, ParentDataProviderSettings right)
        {
            return !Equals(left, right);
        }
    }
}
