/*
 * Returns the text of an enum member's DescriptionAttribute, falling back to the member's name. A
 * non-enum struct throws ArgumentException.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CyviNor.Common.Extensions
{
	public static class EnumExtensions
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetDescription<T>(this T enumerationValue) where T : struct
		{
			Type type = enumerationValue.GetType();
			if (!type.IsEnum)
			{
				throw new ArgumentException("EnumerationValue must be of Enum type", "enumerationValue");
			}
			// A combined flags value or an undefined number produces a ToString text that names no
			// single member. GetMember then returns nothing and the plain text is returned.
			System.Reflection.MemberInfo[] member = type.GetMember(enumerationValue.ToString());
			if (member.Length != 0)
			{
				object[] customAttributes = member[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (customAttributes.Length != 0)
				{
					return ((DescriptionAttribute)customAttributes[0]).Description;
				}
			}
			return enumerationValue.ToString();
		}
	}
}
