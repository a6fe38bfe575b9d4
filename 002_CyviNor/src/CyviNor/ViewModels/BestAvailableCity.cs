/*
 * Stands in as a fixed "best available" city entry. Every member returns a constant or a freshly
 * built empty value, so the object carries no state and needs no setup before use. Name and
 * NetworkName both echo the constant Id.
 */
namespace CyviNor.ViewModels;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

using GeoCoordinatePortable;

using VpnSDK.Enums;
using VpnSDK.Interfaces;

public class BestAvailableCity : ICity, IBestAvailableLocationComponent
{
  public event PropertyChangedEventHandler PropertyChanged
  {
    // Handlers are discarded, so subscribers never receive notifications, and no value here ever
    // changes.
    add { }
    remove { }
  }

  public string Id
  {
    get => "BEST_AVAILABLE_CITY_ID";
  }

  public string Name
  {
    get => Id;
  }

  public string NetworkName
  {
    get => Id;
  }

  public string ContinentName
  {
    get => string.Empty;
  }

  public string CountryName
  {
    get => string.Empty;
  }

  public string CityName
  {
    get => string.Empty;
  }

  public string NetworkId
  {
    get => string.Empty;
  }

  public string ContinentCode
  {
    get => string.Empty;
  }

  public string CountryCode
  {
    get => string.Empty;
  }

  public string CityCode
  {
    get => string.Empty;
  }

  public bool InMaintenance
  {
    get => false;
  }

  public List<NetworkConnectionType> AvailableProtocols
  {
    // Each read builds a new empty list, so items a caller adds are gone on the next read; the
    // port lists and Children behave the same way.
    get => [];
  }

  public GeoCoordinate GeoCoordinate
  {
    get => new();
  }

  public ushort? Load
  {
    get => 0;
  }

  public ushort? PingMs
  {
    get => 0;
  }

  public ReadOnlyObservableCollection<ILocationComponent> Children
  {
    get => new([]);
  }

  public ILocationComposite Parent
  {
    get => default!;
  }

  public List<ushort> OpenVpnScramblePorts
  {
    get => [];
  }

  public List<ushort> OpenVpnPorts
  {
    get => [];
  }

  /// <summary>
  /// Completes at once with 0 and makes no network round trip. PingAll returns the same result.
  /// </summary>
  public Task<ushort?> Ping() => Task.FromResult<ushort?>(0);

  public Task<ushort?> PingAll() => Task.FromResult<ushort?>(0);
}
