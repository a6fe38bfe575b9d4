/*
 * Notification icon choices numbered 0 to 3; NoIcon is 0, so the default value is NoIcon.
 */
namespace CyviNor.Enums
{
	public enum NotificationIconType
	{
		NoIcon,
		Warning,
		Info,
		Error
	}
}
