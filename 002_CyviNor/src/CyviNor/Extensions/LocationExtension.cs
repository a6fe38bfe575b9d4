/*
 * Answers whether a location has a node by reading a non-public instance property named HasNode
 * through reflection. The PropertyInfo is cached per runtime type in a static dictionary. Types
 * without that property count a null or empty Id as having a node.
 */
using System.Collections.Generic;
using System.Reflection;
using VpnSDK.Interfaces;

namespace CyviNor.Extensions
{
    public static class LocationExtension
    {
        /// <summary>
        /// Maps each runtime type seen to its HasNode PropertyInfo, or to null when the type has
        /// none, so the reflection lookup runs once per type.
        /// </summary>
        private static Dictionary<System.Type, PropertyInfo> _propInfo;

        static LocationExtension()
        {
            _propInfo = new Dictionary<System.Type, PropertyInfo>();
        }

        public static bool HasNode(this ILocationComponent location)
        {
            if (location == null) return false;
            
            var hasValue = CheckCachedPropertyInfo(location);

            if (hasValue.HasValue)
                return hasValue.Value;

            // Only a non-public property is found. A type with a public HasNode is cached as
            // having none.
            var propInfo = location.GetType()
                              .GetProperty("HasNode", BindingFlags.Instance | BindingFlags.NonPublic);

            _propInfo.Add(location.GetType(), propInfo);
            
            var newItemHas = CheckCachedPropertyInfo(location);

            if (newItemHas.HasValue)
                return newItemHas.Value;
                
            return false;
        }

        internal static bool? CheckCachedPropertyInfo(ILocationComponent location)
        {
            if (_propInfo.TryGetValue(location.GetType(), out var propInfo))
            {
                if (propInfo == null)
                    return string.IsNullOrEmpty(location?.Id);
                
                // The cast expects a bool property. The value is read fresh on every call; only
                // the PropertyInfo is cached.
                return (bool) propInfo.GetValue(location);
            }

            return null;
        }
    }
}
