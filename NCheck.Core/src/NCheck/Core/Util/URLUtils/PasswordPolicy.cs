/*
 * Accepts a password only when it is not blank, equals its confirmation exactly and matches the
 * pattern.
 */
using System.Text.RegularExpressions;
namespace NCheck.Core.Util.URLUtils
{
    public class PasswordPolicy
    {
        static Regex passwordRegex;

        static PasswordPolicy()
        {
            // Requires at least eight characters, each a letter, a digit or one of @$!%*?&^#,
            // including at least one lowercase letter, one uppercase letter, one digit and one
            // listed symbol. Spaces fail.
            passwordRegex = new Regex(@"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*[@$!%*?&^#])[A-Za-z\d@$!%*?&^#]{8,}$");
        }

        public static bool ValidatePwd(string pwd, string pwdConfirm)
        {
            return !string.IsNullOrWhiteSpace(pwd) && pwd.Equals(pwdConfirm) && passwordRegex.IsMatch(pwd);
        }
    }
}
