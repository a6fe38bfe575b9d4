/*
 * Encrypts and decrypts strings with Windows DPAPI in CurrentUser scope, so text protected here
 * can be recovered only under the same Windows user and with the same entropy bytes. Both
 * directions use Encoding.Default and Base64, so the two methods must be used as a pair.
 */
using Serilog;
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace UILib.Utils
{
    internal static class ProtectData
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string? ProtectString(string plainText
            , byte[] entropy)
        {
            try
            {
                return Convert.ToBase64String(
                          ProtectedData.Protect(
                              Encoding.Default.GetBytes(plainText)
                              , entropy
                              , DataProtectionScope.CurrentUser));
            }
            catch
            {
            }

            // Any failure lands here without logging, including a null plainText, which makes
            // GetBytes throw. UnprotectString logs its failures instead.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string? UnprotectString(string? encryptedText
            , byte[] entropy)
        {
            // Null or empty input returns null without trying to decrypt and without logging.
            if (string.IsNullOrEmpty(encryptedText))
            {
                return null;
            }
            string? plainText;

            try
            {
                plainText = Encoding.Default.GetString(
                                    ProtectedData.Unprotect(
                                        Convert.FromBase64String(encryptedText)
                                        , entropy
                                        , DataProtectionScope.CurrentUser));
            }
            catch (Exception e)
            {
                // Bad Base64, a wrong entropy or data protected by another user all raise
                // exceptions here, and each gives null.
                Log.Error(e, "Unprotecting encrypted data failed.");
                return null;
            }

            return plainText;
        }
    }
}
