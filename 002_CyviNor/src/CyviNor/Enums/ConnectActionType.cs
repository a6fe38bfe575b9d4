/*
 * Bit flags with one power of two per connect source, so sources combine by OR; for example
 * ServerList | Map is 65. Description gives each source its display text.
 */
using System;
using System.ComponentModel;

namespace CyviNor.Enums
{
	[Flags]
	public enum ConnectActionType
	{
		#region Values

		[Description("Server List")]
		ServerList = 1,

		[Description("All Screens Button")]
		AllScreensButton = 2,

		[Description("Fast Connect View")]
		FastConnect = 4,

		[Description("On Startup")]
		OnStartup = 8,

		[Description("Keyboard Shortcut")]
		KeyboardShortcut = 16,

		[Description("Autosecure")]
		Autosecure = 32,

		[Description("Map")]
		Map = 64
		#endregion Values
	}
}
