/*
 * WPF validation rule that fails with ErrorMessage when a string is longer than MaxLength, which
 * defaults to 25. A 25-character string passes and a 26-character one fails.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Common.UI.Domain
{
    public class MaxLengthValidationRule : ValidationRule
    {
        public int MaxLength { get; set; } = 25;
        public string ErrorMessage { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if ((value as string).Length > MaxLength)
            {
                return new ValidationResult(false, ErrorMessage);
            }
            return new ValidationResult(true, null);
        }
    }
}
