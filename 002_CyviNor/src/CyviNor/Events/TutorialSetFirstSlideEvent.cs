/*
 * Payload-free Prism event; subscribers receive only the signal itself.
 */
using Prism.Events;

namespace CyviNor.Events
{
    public class TutorialSetFirstSlideEvent : PubSubEvent
    {
    }
}
