/*
 * Uppercases only the first character with the current culture and keeps the rest. Null or empty
 * input yields an empty string.
 */
using System.Runtime.CompilerServices;

namespace CyviNor.Common.Extensions
{
	internal static class StringExtensions
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string CapitalizeFirstLetter(this string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				return text.Substring(0, 1).ToUpper() + text.Substring(1);
			}
			return string.Empty;
		}
	}
}
