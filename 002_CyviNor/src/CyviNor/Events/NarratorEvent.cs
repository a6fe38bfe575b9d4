using Prism.Events;

namespace CyviNor.Events
{
    /// <summary>
    /// Used to raise event announcing narrator needs to read message.
    /// </summary>
    public class NarratorEvent : PubSubEvent<string>
    {
    }
}
