using System.ComponentModel.DataAnnotations;

namespace Jalvivex.Common.Domain
{
    /// <summary>
    /// Represents the constraints for a login.
    /// </summary>
    public class LoginConstraints
    {
        /// <summary>
        /// The minimum length a login can be.
        /// </summary>
        public const int UserNameMinLength = 1;

        /// <summary>
        /// The maximum length a login can be.
        /// </summary>
        public const int UserNameMaxLength = 50;

        /// <summary>
        /// The regular expression pattern a login must conform to.
        /// </summary>
        public const string Pattern = @"^[@.0-9A-Za-z-_]+$";
    }
}
