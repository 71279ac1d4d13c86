/*
 * WPF binding rule that rejects null, empty or whitespace-only input with a required-field
 * message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace CyviLin.Domain
{
    public class NotEmptyValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Null becomes an empty string first.
            if (string.IsNullOrWhiteSpace((value ?? "").ToString()))
            {
                return new ValidationResult(false, "Field is required.");
            }
            return ValidationResult.ValidResult;
        }
    }
}
