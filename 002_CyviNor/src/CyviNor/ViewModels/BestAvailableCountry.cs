/*
 * Fixed "best available" country entry, built like the city entry: members return constants or new
 * empty values and keep no state. Unlike the city entry, it exposes its identifier statically and
 * has no ping methods.
 */
namespace CyviNor.ViewModels;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using GeoCoordinatePortable;

using VpnSDK.Enums;
using VpnSDK.Interfaces;

public class BestAvailableCountry : ICountry, IBestAvailableLocationComponent
{
  public event PropertyChangedEventHandler PropertyChanged
  {
    add { }
    // Subscriptions are dropped, so PropertyChanged never fires for this object.
    remove { }
  }

  /// <summary>
  /// Static, so callers can match the identifier without holding an instance. Id, Name and
  /// NetworkName all resolve to this value.
  /// </summary>
  public static string StaticId
  {
    get => "best_available";
  }

  public string Id
  {
    get => StaticId;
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
    get => [];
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

  public GeoCoordinate GeoCoordinate
  {
    // Returns null here, whereas the city entry returns a new GeoCoordinate, so coordinate reads
    // differ between the two.
    get => default!;
  }
}
