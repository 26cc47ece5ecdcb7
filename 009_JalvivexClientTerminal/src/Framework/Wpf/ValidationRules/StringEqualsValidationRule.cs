/*
 * WPF binding validation rule that passes only when the bound value matches Other.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Framework.Wpf.ValidationRules
{
    public class StringEqualsValidationRule : ValidationRule
    {
        public string Other { get; set; }
        public string ErrorMessage { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // String.Equals here is ordinal and case-sensitive; a non-string value becomes null,
            // so it passes only when Other is also null.
            return !String.Equals(value as string, Other) ? new ValidationResult(false, ErrorMessage) : new ValidationResult(true, null);
        }
    }
}
