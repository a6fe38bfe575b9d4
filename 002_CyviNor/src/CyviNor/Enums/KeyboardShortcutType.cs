/*
 * Seven shortcut actions numbered 0 to 6: connect, disconnect, and switching to five tabs.
 */
namespace CyviNor.Enums
{
	public enum KeyboardShortcutType
	{
		Connect,
		Disconnect,
		ServerListTab,
		SettingsTab,
		AccountTab,
		HomeTab,
		InformationTab
	}
}
