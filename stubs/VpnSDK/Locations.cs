// Stand-in for the product's VPN SDK: the location tree (network root, countries, cities, servers).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GeoCoordinatePortable;
using VpnSDK.Interfaces;

namespace VpnSDK
{
    /// <summary>
    /// What every level shares. Codes default to empty, never null.
    /// </summary>
    internal abstract class LocationNode : ILocationComponent, ILocation
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; init; } = string.Empty;
        public string Name { get; init; } = string.Empty;
        public string CountryCode { get; init; } = string.Empty;
        public string CountryName { get; init; } = string.Empty;
        public string CityCode { get; init; } = string.Empty;
        public string CityName { get; init; } = string.Empty;
        public GeoCoordinate GeoCoordinate { get; init; } = new();
        public string LocationName => Name;

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    internal class LocationGroup : LocationNode, ILocationComposite
    {
        public LocationGroup(IEnumerable<ILocationComponent> children)
        {
            Children = new ReadOnlyObservableCollection<ILocationComponent>(new ObservableCollection<ILocationComponent>(children));
        }

        public ReadOnlyObservableCollection<ILocationComponent> Children { get; }
        public List<ushort> OpenVpnPorts { get; init; } = [];

        /// <summary>
        /// Builds the whole tree from the data file: root, then countries, cities and servers,
        /// each carrying its parents' codes and names.
        /// </summary>
        internal static LocationGroup Build(SdkData data) => new(data.Countries.Select(country =>
            new Country(country.Cities.Select(city => BuildCity(country, city)))
            {
                Id = country.Code, Name = country.Name, CountryCode = country.Code, CountryName = country.Name,
                GeoCoordinate = new(country.Latitude, country.Longitude)
            }))
        {
            Id = data.Name, Name = data.Name, OpenVpnPorts = data.OpenVpnPorts
        };

        private static City BuildCity(PlaceData country, PlaceData city) => new(city.Servers.Select(server => new Server
        {
            Id = server.Id, Name = server.Hostname, Hostname = server.Hostname, Load = server.Load, PingMs = server.Ping,
            CountryCode = country.Code, CountryName = country.Name, CityCode = city.Code, CityName = city.Name,
            GeoCoordinate = new(city.Latitude, city.Longitude)
        }))
        {
            Id = city.Code, Name = city.Name, CountryCode = country.Code, CountryName = country.Name, CityCode = city.Code, CityName = city.Name,
            GeoCoordinate = new(city.Latitude, city.Longitude)
        };
    }

    internal sealed class Country(IEnumerable<ILocationComponent> cities) : LocationGroup(cities), ICountry
    {
    }

    internal sealed class City(IEnumerable<ILocationComponent> servers) : LocationGroup(servers), ICity
    {
        /// <summary>
        /// The mean load of the city's servers; null when it has none.
        /// </summary>
        public ushort? Load => Children.Count == 0 ? null : (ushort)Math.Round(Children.OfType<Server>().Average(server => server.Load));
        public ushort? PingMs { get; private set; }

        /// <summary>
        /// The preferred server is the least loaded one, the one a connect to this city picks.
        /// </summary>
        public Task<ushort?> Ping() => Measure(Children.OfType<Server>().OrderBy(server => server.Load).Take(1));

        public Task<ushort?> PingAll() => Measure(Children.OfType<Server>());

        /// <summary>
        /// No packet is sent: a server's round trip is the one the data file gives it.
        /// </summary>
        private Task<ushort?> Measure(IEnumerable<Server> servers)
        {
            var best = servers.Min(server => (ushort?)server.PingMs);
            if (best != PingMs)
            {
                PingMs = best;
                OnPropertyChanged(nameof(PingMs));
            }
            return Task.FromResult(best);
        }
    }

    internal sealed class Server : LocationNode, IServer
    {
        public string Hostname { get; init; } = string.Empty;
        public ushort Load { get; init; }
        public ushort PingMs { get; init; }
    }
}

namespace VpnSDK.Extensions
{
    public static class LocationExtensions
    {
        /// <summary>
        /// Every descendant of <paramref name="root"/> of type <typeparamref name="T"/>, depth first.
        /// </summary>
        public static IEnumerable<T> FindAllItemsByType<T>(this ILocationComposite root)
        {
            foreach (var child in root.Children)
            {
                if (child is T item)
                {
                    yield return item;
                }
                if (child is ILocationComposite composite)
                {
                    foreach (var descendant in composite.FindAllItemsByType<T>())
                    {
                        yield return descendant;
                    }
                }
            }
        }
    }
}
