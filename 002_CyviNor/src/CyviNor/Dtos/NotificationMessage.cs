/*
 * Plain data carrier for a notification: title, message text and icon kind.
 */
using CyviNor.Enums;

namespace CyviNor.Dtos
{
    public class NotificationMessage
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public NotificationIconType IconType { get; set; }
    }
}
