/*
 * Acts as a WPF validation rule that first rejects empty input, then checks the text against a
 * character pattern chosen by CType. On failure it returns a ValidationResult carrying one of the
 * constant messages.
 */
namespace Jalvivex.ClientTerminal.Part.LoginControl
{
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Windows.Controls;

    /// <summary>
    /// Validation (for wpf).
    /// </summary>
    public class LoginValidationRule : ValidationRule
    {
        private const int MinimumLength = 1;

        private const string OnlyNumbersAndLetters = "Only Numbers and Latin Letters are acceptable.";
        private const string OnlyNumbers = "Only Numbers are acceptable.";

        public const string ErrorMessage = "Field can not be empty.";

        public ContentType CType { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A null value becomes the empty string, so it fails the length check below instead of
            // throwing.
            string str = (value ?? string.Empty).ToString();
            if (str.Length < MinimumLength)
            {
                return new ValidationResult(false, ErrorMessage);
            }

            switch (this.CType)
            {
                case ContentType.OnlyNumbers:
                    // Only digits and whitespace: "12 34" passes, "12a" fails.
                    return Regex.Match(str, @"^[0-9\s]+$").Success
                               ? new ValidationResult(true, null)
                               : new ValidationResult(false, OnlyNumbers);
                case ContentType.NumbersAndLetters:
                    // Accepts letters, digits, @ and dot among other listed characters:
                    // "user.name@host" passes, "a b" fails because a space is not in the set.
                    return Regex.Match(str, @"^[@.0-9A-Za-z-_]+$").Success
                               ? new ValidationResult(true, null)
                               : new ValidationResult(false, OnlyNumbersAndLetters);
            }

            // Any CType value other than the two handled above accepts every non-empty string.
            return new ValidationResult(true, null);
        }
    }
}
