/*
 * Prism event through which a NotificationMessage reaches its subscribers.
 */
using Prism.Events;
using CyviNor.Dtos;

namespace CyviNor.Events
{
    public class NotificationEvent : PubSubEvent<NotificationMessage>
    {
    }
}
