/*
 * Prism event whose payload is a single ScreenType value.
 */
using Prism.Events;
using CyviNor.Enums;

namespace CyviNor.Events
{
    public class SelectedModuleEvent : PubSubEvent<ScreenType>
    {

    }
}
