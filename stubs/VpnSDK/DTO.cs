// Stand-in for the product's VPN SDK: the plain data it hands out.
namespace VpnSDK.DTO
{
    /// <summary>
    /// Where the user's public address appears to be.
    /// </summary>
    public class NetworkGeolocation
    {
        public string City { get; set; }
        public string Country { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// A Wi-Fi network seen by the last scan.
    /// </summary>
    public class WifiInformation
    {
        public string SSID { get; set; }
    }
}
