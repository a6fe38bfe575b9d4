/*
 * Prism event carrying a list of port numbers as unsigned shorts.
 */
using System.Collections.Generic;
using VpnSDK.Enums;
using Prism.Events;

namespace CyviNor.Events
{
    public class RefreshAvailablePorts : PubSubEvent<List<ushort>>
    {
    }
}
