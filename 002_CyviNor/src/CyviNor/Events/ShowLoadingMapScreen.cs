/*
 * Prism pub-sub event whose subscribers receive a boolean payload.
 */
using Prism.Events;

namespace CyviNor.Events
{
    public class ShowLoadingMapScreen : PubSubEvent<bool>
    {
    }
}
