/*
 * Serializable update intervals numbered 0 to 2, each with display text in Description.
 */
using System;
using System.ComponentModel;

namespace CyviNor.Common.Enums
{
	[Serializable]
	public enum UpdateFrequencyType
	{
		#region Values

		[Description("Every four hours")]
		EveryFourHours,

		[Description("Daily")]
		Daily,

		[Description("Never")]
		Never
		#endregion Values
	}
}
