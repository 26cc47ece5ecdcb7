/*
 * WPF binding validation rule that fails when there is no text to accept.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Framework.Wpf.ValidationRules
{
    public class StringEmptyValidationRule : ValidationRule
    {
        public string ErrorMessage { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The as cast turns any non-string value into null, so it fails just like null or
            // empty text, with ErrorMessage as the error content.
            return string.IsNullOrEmpty(value as string) ? new ValidationResult(false, ErrorMessage) : new ValidationResult(true, null);
        }
    }
}
