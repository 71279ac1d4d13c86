/*
 * Keeps the database password encrypted in the current user's registry and reads it back.
 * EncryptString and DecryptString share one AES key and one fixed IV, so the Base64 text that
 * TryCreateDbKey stores under DbKey can be turned back into the password. DbKey and
 * UserChangedDbPasswordKey choose value names by client type, so a surveillance client and other
 * clients keep separate entries under the same registry path.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Prism.Ioc;
using System.Windows;
using Microsoft.Win32;
using ApplicationConfig = NCheck.Core.Util.URLUtils.ApplicationConfig;
using ClientType = NCheck.Core.Util.URLUtils.ClientType;
using System.Data;
using Microsoft.Data.Sqlite;
using NCheck.Core.LoggerUtil;
using System.Runtime.CompilerServices;

namespace NCheckDatabase.Utils
{
    public static class EncryptUtils
    {
        /// <summary>
        /// Its UTF-8 bytes are the AES key, so it must stay 16, 24 or 32 bytes long or the Key
        /// setter throws; these 32 characters give AES-256.
        /// </summary>
        public const string DB_ENCRYPT_KEY = "PLACEHOLDER_DB_ENCRYPT_KEY_32CH!";
        public const string DB_DEFAULT_PWD = "123456";
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EncryptString(string plainText)
        {
            // DecryptString builds an identical IV, so changing only one side makes stored values
            // unreadable.
            byte[] iv = new byte[16];
            byte[] encrypted;
            var key = Encoding.UTF8.GetBytes(DB_ENCRYPT_KEY);
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;


                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (var msEncrypt = new MemoryStream())
                {
                    // Aes.Create defaults to CBC with PKCS7 padding, so the output is padded to
                    // whole 16-byte blocks: the six-byte default password becomes 16 bytes, then
                    // 24 Base64 characters.
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    using (var swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }
                    // ToArray is read only after the writer and the crypto stream are disposed,
                    // because disposing them flushes the final padded block.
                    encrypted = msEncrypt.ToArray();
                }
            }
            return Convert.ToBase64String(encrypted);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecryptString(string cipherText)
        {
            byte[] iv = new byte[16];
            // Text that is not Base64 throws FormatException; a wrong key or corrupted bytes fail
            // the padding check and throw CryptographicException.
            byte[] buffer = Convert.FromBase64String(cipherText);

            using (Aes aesAlg = Aes.Create())
            {
                var key = Encoding.UTF8.GetBytes(DB_ENCRYPT_KEY);
                aesAlg.Key = key;
                aesAlg.IV = iv;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (var msDecrypt = new MemoryStream(buffer))
                using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (var srDecrypt = new StreamReader(csDecrypt))
                {
                    return srDecrypt.ReadToEnd();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TryCreateDbKey(string application, string pwd = null)
        {
            var key = Registry.CurrentUser.OpenSubKey(ApplicationConfig.REGISTRY_PATH, true);
            if (key == null)
            {
                key = Registry.CurrentUser.CreateSubKey(ApplicationConfig.REGISTRY_PATH);
            }
            // Without a password, an existing value is left alone, so a user-chosen password is
            // never reset; only a missing value gets the default and a False flag.
            if (string.IsNullOrWhiteSpace(pwd))
            {
                if (key.GetValue(DbKey) == null)
                {
                    key.SetValue(DbKey, EncryptString(EncryptUtils.DB_DEFAULT_PWD));
                    key.SetValue(UserChangedDbPasswordKey, bool.FalseString);
                }
            }
            else
            {
                // An explicit password always overwrites the stored one and records True as text.
                key.SetValue(DbKey, EncryptString(pwd));
                key.SetValue(UserChangedDbPasswordKey, bool.TrueString);
            }
            key.Close();
        }

        public static string DbKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (ApplicationConfig.CLIENT_TYPE == ClientType.SURVEILLANCE)
                {
                    return "SurveillanceDatabaseKey";
                }
                return "DatabaseKey";
            }
        }
        public static string UserChangedDbPasswordKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (ApplicationConfig.CLIENT_TYPE == ClientType.SURVEILLANCE)
                {
                    return "SurveillanceIsUserChangedDbPassword";
                }
                return "IsUserChangedDbPassword";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteRegistryData(string k, string v)
        {
            // Setting
            var key = Registry.CurrentUser.OpenSubKey(ApplicationConfig.REGISTRY_PATH, true);
            // OpenSubKey returns null when the path is absent, so TryCreateDbKey must have created
            // it first.
            key.SetValue(k, v);
            key.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadRegistryData(string k)
        {
            // Getting 
            var key = Registry.CurrentUser.OpenSubKey(ApplicationConfig.REGISTRY_PATH);
            // Returns null for a missing value; a value that is not a string makes the cast throw.
            var data = (string)key.GetValue(k);
            key.Close();
            return data;
        }
    }
}
