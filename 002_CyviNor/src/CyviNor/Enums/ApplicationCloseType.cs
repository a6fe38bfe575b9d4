/*
 * Three choices for closing the application: ask in a dialog, hide to tray, or quit.
 */
namespace CyviNor.Enums
{
	public enum ApplicationCloseType
	{
		ShowDialogAndAsk,
		HideToSystemTray,
		QuitApplication
	}
}
