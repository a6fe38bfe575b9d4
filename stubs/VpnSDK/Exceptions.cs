// Stand-in for the product's VPN SDK: the exceptions its calls throw.
using System;
using VpnSDK.Enums;

namespace VpnSDK
{
    /// <summary>
    /// The account service refused a request; <see cref="ErrorType"/> says why.
    /// </summary>
    public class APIException : Exception
    {
        public APIException(ApiErrorType errorType) : base(errorType.ToString())
        {
            ErrorType = errorType;
        }

        public ApiErrorType ErrorType { get; }
    }

    /// <summary>
    /// The location list could not be loaded.
    /// </summary>
    public class ServerListException : Exception
    {
        public ServerListException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// OpenVPN was chosen but its TAP adapter is not installed.
    /// </summary>
    public class TapAdapterException : Exception
    {
        public TapAdapterException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// TAP install or repair does not apply to the driver in use.
    /// </summary>
    public class UnsupportedProtocolException : Exception
    {
    }

    /// <summary>
    /// The tunnel rejected the account's VPN credentials.
    /// </summary>
    public class VPNAuthenticationException : Exception
    {
    }
}
