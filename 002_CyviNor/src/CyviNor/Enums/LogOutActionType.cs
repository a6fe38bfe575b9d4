/*
 * Internal single-value enum; AccountScreen is 0 and carries its display text in Description.
 */
using System.ComponentModel;

namespace CyviNor.Enums
{
	enum LogOutActionType
	{
		[Description("Account Screen")]
		AccountScreen
	}
}
