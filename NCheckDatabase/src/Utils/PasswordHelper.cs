/*
 * Hashes passwords with BCrypt, using a fresh random salt on each call, and checks a candidate
 * password against a stored hash.
 */
using BCrypt.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace NCheckDatabase.Utils
{
    public class PasswordHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GenerateSalt()
        {
            // Cost 12 means 2^12 key-expansion rounds, and the cost is stored inside the hash
            // string.
            return BCrypt.Net.BCrypt.GenerateSalt(12);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string HashPassword(string password)
        {
            return BCrypt.Net.BCrypt.HashPassword(password, GenerateSalt());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ValidatePassword(string password, string correctHash)
        {
            // Verify reads the salt and cost from correctHash, so no separate salt has to be
            // stored.
            return BCrypt.Net.BCrypt.Verify(password, correctHash);
        }
    }
}
