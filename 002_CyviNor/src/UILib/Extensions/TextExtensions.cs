/*
 * String extensions that pass encryption and decryption to ProtectData with caller-supplied
 * entropy, plus a substring check.
 */
using System;
using System.Runtime.CompilerServices;
using UILib.Utils;

namespace UILib.Extensions
{
    public static class TextExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Encrypt(this string stringObject, byte[] entropy) =>
            ProtectData.ProtectString(stringObject, entropy);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Decrypt(this string stringObject, byte[] entropy) =>
            ProtectData.UnprotectString(stringObject, entropy);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CaseInsensitiveContains(this string text, string value,
            StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase) =>
            text?.IndexOf(value, stringComparison) >= 0;
    }
}
