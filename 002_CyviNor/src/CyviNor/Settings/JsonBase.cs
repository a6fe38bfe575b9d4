using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using Prism.Mvvm;

namespace CyviNor.Settings
{
    /// <summary>
    /// Used to create a class that is automatically converted to JSON.
    /// </summary>
    public class JsonBase : BindableBase
    {
        /// <summary>
        /// Unknown JSON keys land here and are written back on save, so settings from other
        /// versions survive a load and save round trip.
        /// </summary>
        private Dictionary<string, object?> _extensionData = new();

        /// <summary>
        /// System.Text.Json requires the extension data property to be a dictionary with string
        /// keys, which this is.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, object?> ExtensionData
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _extensionData;
            [MethodImpl(MethodImplOptions.NoInlining)] set => _extensionData = value;
        }
    }
}
