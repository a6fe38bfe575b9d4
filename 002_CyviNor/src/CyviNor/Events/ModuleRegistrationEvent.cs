/*
 * Prism event that publishes a ModuleRegistration describing one screen.
 */
using Prism.Events;
using CyviNor.Dtos;

namespace CyviNor.Events
{
    public class ModuleRegistrationEvent : PubSubEvent<ModuleRegistration>
    {
    }
}
