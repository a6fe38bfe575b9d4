/*
 * Prism event carrying a nullable KeyboardShortcutType, so subscribers must handle null.
 */
using CyviNor.Enums;
using Prism.Events;

namespace CyviNor.Events
{
    public class KeyboardShortcutEvent : PubSubEvent<KeyboardShortcutType?>
    {
    }
}
