// Stand-in for the product's VPN SDK: its enums. Members that name one state share one value.
namespace VpnSDK.Enums
{
    public enum AuthenticationStatus { Unknown, LoggedOut, Logging, Failed, Authenticated, LoggedIn = Authenticated, Success = Authenticated }

    public enum ConnectionStatus { Disconnected, NotConnected = Disconnected, Off = Disconnected, Connecting, Connected, Disconnecting, Failed }

    public enum RefreshLocationListStatus { Updating, Updated, GetLocations_Success = Updated, Failed }

    public enum KillSwitchType { None, Off = None, Disabled = None, Auto, On, WithoutTunnelAppProcess = Auto, WithTunnelAppProcess = On }

    public enum NetworkConnectionType { Auto, Automatic = Auto, Auto_TH = Auto, WireGuard, Ras, OpenVpn, OpenVPN = OpenVpn }

    public enum NetworkProtocolType { UDP, TCP }

    public enum OpenVpnCipherType { AES256CBC, AES256GCM }

    public enum OperationStatus { Succeeded, Failed }

    public enum TrustLevel { TrustedNetwork, NonTrusted }

    public enum DriverInstallResult { Success, SuccessRebootRequired, Failed }

    public enum AccountStatus { None, Active, Expired }

    public enum ApiErrorType { InvalidCredentials, AccessTokenExpired, EmailNotVerified, PaymentRequired }
}
