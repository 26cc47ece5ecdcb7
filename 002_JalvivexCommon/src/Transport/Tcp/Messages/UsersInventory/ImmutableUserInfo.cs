/*
 * Holds one user's account record as private readonly fields that protobuf-net serializes under
 * fixed tags: identifiers, names, contact and location text, role, and a UTC window in which the
 * account is valid. Values come in through the public constructor or through Clone, which builds a
 * new instance from a mix of new and current values, and nothing changes after construction.
 * IsInactive checks the window against the current clock on each read. GetProductByRole maps a
 * role to a product. Equals compares every field, and GetHashCode folds in a subset of those same
 * fields.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
    /// <summary>
    /// Информация о пользователе
    /// </summary>
    [ProtoContract]
    [ProtoBufMessage(MessageType.UserInfoChange)]
    public class ImmutableUserInfo
    {
        /// <summary>
        /// Логин
        /// </summary>
        [ProtoMember(1)]
        private readonly string login;

        /// <summary>
        /// Имя
        /// </summary>
        [ProtoMember(2)]
        private readonly string firstName;

        /// <summary>
        /// Фамилия
        /// </summary>
        [ProtoMember(3)]
        private readonly string lastName;

        /// <summary>
        /// Email
        /// </summary>
        [ProtoMember(4)]
        private readonly string email;

        /// <summary>
        /// Описание
        /// </summary>
        [ProtoMember(6)]
        private readonly string description;

        /// <summary>
        /// Дата начала действия
        /// </summary>
        [ProtoMember(7)]
        private readonly DateTime activationDateUtc;

        /// <summary>
        /// Дата окончания действия
        /// </summary>
        [ProtoMember(8)]
        private readonly DateTime expirationDateUtc;

        /// <summary>
        /// Роль
        /// </summary>
        [ProtoMember(9)]
        private readonly UserRole role;

        /// <summary>
        /// Время создания пользователя
        /// </summary>
        [ProtoMember(13)]
        private readonly DateTime creationTime;

        /// <summary>
        /// Время последней модификации
        /// </summary>
        [ProtoMember(14)]
        private readonly DateTime modificationTime;

        /// <summary>
        /// Город
        /// </summary>
        [ProtoMember(15)]
        private readonly string city;

        /// <summary>
        /// Страна
        /// </summary>
        [ProtoMember(16)]
        private readonly string country;

        /// <summary>
        /// Идентификатор пользователя
        /// </summary>
        [ProtoMember(17)]
        private readonly string userId;

        /// <summary>
        /// Конструктор для сериализации
        /// </summary>
        protected ImmutableUserInfo()
        {
        }

        /// <summary>
        /// Конструктор для использования в приложениях
        /// </summary>
        public ImmutableUserInfo(string userId, string login, UserRole role, DateTime activationDateUtc, DateTime expirationDateUtc,
            string email, string firstName = null, string lastName = null, string description = null,
            string city = null, string country = null)
        {
            // creationTime and modificationTime are not parameters, so an instance built here
            // leaves both at default(DateTime); protobuf-net can fill them when it reads a
            // message.
            this.userId = userId;
            this.login = login;
            this.firstName = firstName;
            this.lastName = lastName;
            this.email = email;
            this.description = description;
            this.activationDateUtc = activationDateUtc;
            this.expirationDateUtc = expirationDateUtc;
            this.role = role;
            this.city = city;
            this.country = country;            
        }

        /// <summary>
        /// Идентификатор пользователя
        /// </summary>
        public string UserId
        {
            get { return userId; }
        }

        /// <summary>
        /// Логин
        /// </summary>
        public string Login
        {
            get { return login; }
        }

        /// <summary>
        /// Имя
        /// </summary>
        public string FirstName
        {
            get { return firstName; }
         }

        /// <summary>
        /// Фамилия
        /// </summary>
        public string LastName
        {
            get { return lastName; }
         }

        /// <summary>
        /// Email
        /// </summary>
        public string Email
        {
            get { return email; }
         }

        /// <summary>
        /// Описание
        /// </summary>
        public string Description
        {
            get { return description; }
         }

        /// <summary>
        /// Город
        /// </summary>
        public string City
        {
            get { return city; }
         }

        /// <summary>
        /// Страна
        /// </summary>
        public string Country
        {
            get { return country; }
        }

        /// <summary>
        /// Дата начала действия
        /// </summary>
        public DateTime ActivationDateUtc
        {
            get { return activationDateUtc; }
        }

        /// <summary>
        /// Дата окончания действия
        /// </summary>
        public DateTime ExpirationDateUtc
        {
            get { return expirationDateUtc; }
        }

        /// <summary>
        /// Роль
        /// </summary>
        public UserRole Role
        {
            get { return role; }
        }

        /// <summary>
        /// Неактивный пользователь
        /// </summary>
        public bool IsInactive
        {
            // Both bounds are strict comparisons, so a user is still active at exactly the
            // activation or expiration instant. With activation one day ago and expiration one day
            // ahead this is false, and it turns true once expiration passes, with no change to the
            // object. UtcNow is read twice, so the two checks can see slightly different instants.
            get { return DateTime.UtcNow < ActivationDateUtc || DateTime.UtcNow > ExpirationDateUtc; }
        }

        /// <summary>
        /// Открыть доступ к какому ПО админам
        /// </summary>
        public static Product GetProductByRole(UserRole role)
        {
            // Trader and StatementsTrader both map to Terminal, Manager and SuperManager share one
            // product value, and Administrator maps to SystemAdministrator.
            switch (role)
            {
                case UserRole.Trader:
                case UserRole.StatementsTrader:
                    return Product.Terminal;
                case UserRole.Manager:
                case UserRole.SuperManager:
                    return Product.ArcheManager;
                case UserRole.Administrator:
                    return Product.SystemAdministrator;
                // Any role value other than those five throws here instead of returning a default
                // product.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Сравнение с другой инфрмацией о пользователе
        /// </summary>
        public bool Equals(ImmutableUserInfo other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // string.Equals here is ordinal and case-sensitive, and two nulls count as equal, so
            // logins that differ only in letter case make the records unequal. Creation and
            // modification times are compared here but left out of GetHashCode; equal records
            // still give equal hashes because every hashed field is among those compared.
            return string.Equals(userId, other.userId)
                && string.Equals(login, other.login)
                   && string.Equals(firstName, other.firstName)
                   && string.Equals(lastName, other.lastName)
                   && string.Equals(email, other.email)
                   && string.Equals(description, other.description)
                   && string.Equals(city, other.city)
                   && string.Equals(country, other.country)
                   && activationDateUtc.Equals(other.activationDateUtc)
                   && expirationDateUtc.Equals(other.expirationDateUtc)
                   && creationTime.Equals(other.creationTime)
                   && modificationTime.Equals(other.modificationTime)
                   && role == other.role;
        }      

		public override string ToString()
		{
			// IsInactive is evaluated at call time, so the same instance can print differently as
			// the clock moves past its window; creation and modification times are not printed.
			return $"Login: {login}, UserId: {userId}, FirstName: {firstName}, LastName: {lastName}, Email: {email}, Description: {description}, " +
				$"City: {city}, Country: {country}, ActivationDateUtc: {activationDateUtc}, ExpirationDateUtc: {expirationDateUtc}, Role: {role}, IsInacitve: {IsInactive}";
		}

	    public override int GetHashCode()
	    {
		    unchecked
		    {
				// Starts from the expiration time and folds in each field by multiplying by 397
				// and XORing. unchecked keeps overflow wrapping even under checked compilation.
				// For example, if the running value is 2 and the next field hashes to 5, the step
				// gives 2 * 397 = 794, then 794 ^ 5 = 799.
				var hashCode = expirationDateUtc.GetHashCode();
			    hashCode = (hashCode*397) ^ (UserId?.GetHashCode() ?? 0);
			    hashCode = (hashCode*397) ^ (Login?.GetHashCode() ?? 0);
			    // A null name, email, description, city or country adds its own constant from 1 to
			    // 6, while a null UserId or Login adds 0; Role enters as its integer value.
			    hashCode = (hashCode*397) ^ (FirstName?.GetHashCode() ?? 1);
			    hashCode = (hashCode*397) ^ (LastName?.GetHashCode() ?? 2);
			    hashCode = (hashCode*397) ^ (Email?.GetHashCode() ?? 3);
			    hashCode = (hashCode*397) ^ (Description?.GetHashCode() ?? 4);
			    hashCode = (hashCode*397) ^ (City?.GetHashCode() ?? 5);
			    hashCode = (hashCode*397) ^ (Country?.GetHashCode() ?? 6);
				hashCode = (hashCode * 397) ^ ActivationDateUtc.GetHashCode();
				hashCode = (hashCode * 397) ^ (int) Role;
				return hashCode;
		    }
	    }

        /// <summary>
        /// Each argument left null keeps this instance's value, so Clone can replace a field but
        /// can never set a string field back to null. For example, Clone(role: UserRole.Manager)
        /// returns a copy that differs only in role. Role and both dates are nullable parameters so
        /// that they can be left out in the same way.
        /// </summary>
        public ImmutableUserInfo Clone(string userId = null, string login = null, UserRole? role = null, DateTime? activationDateUtc = null,
            DateTime? expirationDateUtc = null, string firstName = null, string lastName = null, string email = null, string description = null,
            string city = null, string country = null)
        {
            // The copy goes through the public constructor, which takes no creation or
            // modification time, so the copy has both at default(DateTime) whatever this instance
            // holds.
            return new ImmutableUserInfo(userId ?? this.userId, login ?? this.login, role ?? this.role, activationDateUtc ?? this.activationDateUtc,
                expirationDateUtc ?? this.expirationDateUtc, email ?? this.email, firstName ?? this.firstName, lastName ?? this.lastName,
                description ?? this.description, city ?? this.city, country ?? this.country);
        }
    }
}
