// Stand-in for the product's VPN SDK: the data file that takes the service's place.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using VpnSDK.DTO;

namespace VpnSDK
{
    /// <summary>
    /// Accounts, locations and the machine's network, read from one JSON file. The file is the
    /// one the environment variable <see cref="PathVariable"/> names, or else
    /// <see cref="DefaultFileName"/> next to this assembly. It holds no paid state: a
    /// subscription is never active from the file.
    /// </summary>
    internal sealed class SdkData
    {
        public const string PathVariable = "VPNSDK_DATA_FILE";
        public const string DefaultFileName = "VpnSDK.data.json";

        private static readonly JsonSerializerOptions _options = new()
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            Converters = { new JsonStringEnumConverter() }
        };

        public string Name { get; init; } = string.Empty;
        public bool Elevated { get; init; } = true;
        public bool TapInstalled { get; init; } = true;
        public NetworkData Network { get; init; }
        public List<string> WiFis { get; init; } = [];
        public NetworkGeolocation Location { get; init; }
        public List<ushort> OpenVpnPorts { get; init; } = [];
        public List<AccountData> Accounts { get; init; } = [];
        public List<PlaceData> Countries { get; init; } = [];

        public static string FilePath => Environment.GetEnvironmentVariable(PathVariable) is { Length: > 0 } path
            ? path
            : Path.Combine(Path.GetDirectoryName(typeof(SdkData).Assembly.Location) ?? AppContext.BaseDirectory, DefaultFileName);

        public static SdkData Load() => JsonSerializer.Deserialize<SdkData>(File.ReadAllText(FilePath), _options)
            ?? throw new InvalidDataException(FilePath + " is empty.");

        public static SdkData TryLoad()
        {
            try
            {
                return Load();
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException or InvalidDataException)
            {
                return null;
            }
        }
    }

    internal enum NetworkType { Ethernet, WiFi, Cellular }

    /// <summary>
    /// The network the machine is on; <see cref="Ssid"/> only for Wi-Fi.
    /// </summary>
    internal sealed class NetworkData
    {
        public NetworkType Type { get; init; }
        public string Ssid { get; init; }
    }

    internal sealed class AccountData
    {
        public string Username { get; init; } = string.Empty;
        public string Password { get; init; } = string.Empty;
        public string Email { get; init; }
        public DateTime? Expiry { get; init; }
        public bool EmailVerified { get; init; } = true;
    }

    /// <summary>
    /// A country (with cities) or a city (with servers).
    /// </summary>
    internal sealed class PlaceData
    {
        public string Code { get; init; } = string.Empty;
        public string Name { get; init; } = string.Empty;
        public double Latitude { get; init; }
        public double Longitude { get; init; }
        public List<PlaceData> Cities { get; init; } = [];
        public List<ServerData> Servers { get; init; } = [];
    }

    internal sealed class ServerData
    {
        public string Id { get; init; } = string.Empty;
        public string Hostname { get; init; } = string.Empty;
        public ushort Load { get; init; }
        public ushort Ping { get; init; }
    }
}
