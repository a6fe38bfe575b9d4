// Stand-in for the product's VPN SDK: the per-protocol connection settings and their builders.
using VpnSDK.Enums;
using VpnSDK.Interfaces;

namespace VpnSDK
{
    /// <summary>
    /// One protocol's settings as the builders set them.
    /// </summary>
    internal sealed record ConnectionConfiguration(NetworkConnectionType ConnectionType, bool BlockUntunneledTraffic = false,
        OpenVpnCipherType Cipher = default, bool Scramble = false, ushort Port = 0, NetworkProtocolType NetworkProtocol = default) : IConnectionConfiguration;

    public sealed class WireGuardConnectionConfigurationBuilder
    {
        private bool _blockUntunneledTraffic;

        public WireGuardConnectionConfigurationBuilder SetBlockUntunneledTraffic(bool block)
        {
            _blockUntunneledTraffic = block;
            return this;
        }

        public IConnectionConfiguration Build() => new ConnectionConfiguration(NetworkConnectionType.WireGuard, _blockUntunneledTraffic);
    }

    public sealed class RasConnectionConfigurationBuilder
    {
        private NetworkConnectionType _connectionType = NetworkConnectionType.Ras;

        public RasConnectionConfigurationBuilder SetConnectionType(NetworkConnectionType connectionType)
        {
            _connectionType = connectionType;
            return this;
        }

        public IConnectionConfiguration Build() => new ConnectionConfiguration(_connectionType);
    }

    public sealed class OpenVpnConnectionConfigurationBuilder
    {
        private OpenVpnCipherType _cipher;
        private bool _scramble;
        private ushort _port;
        private NetworkProtocolType _networkProtocol;

        public OpenVpnConnectionConfigurationBuilder SetCipher(OpenVpnCipherType cipher)
        {
            _cipher = cipher;
            return this;
        }

        public OpenVpnConnectionConfigurationBuilder SetScramble(bool scramble)
        {
            _scramble = scramble;
            return this;
        }

        public OpenVpnConnectionConfigurationBuilder SetPort(ushort port)
        {
            _port = port;
            return this;
        }

        public OpenVpnConnectionConfigurationBuilder SetNetworkProtocol(NetworkProtocolType networkProtocol)
        {
            _networkProtocol = networkProtocol;
            return this;
        }

        public IConnectionConfiguration Build() => new ConnectionConfiguration(NetworkConnectionType.OpenVpn, false, _cipher, _scramble, _port, _networkProtocol);
    }
}
