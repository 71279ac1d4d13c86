/*
 * WPF binding rule that accepts only text that parses as a 32-bit integer.
 */
using System.Globalization;
using System.Windows.Controls;

namespace CyviLin.Domain
{
    public class NumericValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Non-string values become empty and fail, and decimals or values beyond the Int32
            // range fail too.
            if (!int.TryParse(value as string ?? "", out var number))
            {
                return new ValidationResult(false, "Number is required.");
            }
            return ValidationResult.ValidResult;
        }
    }
}
