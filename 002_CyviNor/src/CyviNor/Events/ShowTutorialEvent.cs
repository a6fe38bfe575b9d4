/*
 * Prism event published with one boolean payload to its subscribers.
 */
using Prism.Events;

namespace CyviNor.Events
{
    public class ShowTutorialEvent : PubSubEvent<bool>
    {
    }
}
