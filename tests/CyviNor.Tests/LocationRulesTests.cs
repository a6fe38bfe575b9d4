/*
 * Checks how the location list is sorted and shown, using the cities that the first network of a
 * signed-in SDK delivers. The sorters are used through their Compare methods with List.Sort. Each
 * test builds its expected order from the same data with LINQ, so no city names or loads are
 * written into the tests. The formatter is checked for a city, a server, the fastest-available
 * entry and null.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CyviNor.Behaviors;
using CyviNor.Properties;
using CyviNor.Utils;
using CyviNor.ViewModels;
using VpnSDK;
using VpnSDK.Extensions;
using VpnSDK.Interfaces;
using Xunit;

namespace CyviNor.Tests
{
    /// <summary>
    /// The location list's order and texts, over the locations a signed-in SDK delivers.
    /// </summary>
    public class LocationRulesTests
    {
        /// <summary>
        /// Creates an SDK with no arguments, signs in with test credentials and returns every city
        /// below the first network; all tests build their expectations from this set.
        /// </summary>
        private static async Task<ICity[]> SignedInCities()
        {
            var sdk = SDKFactory.Create(new string[0], null);
            await sdk.Login("bob", "example-2");
            return sdk.VpnNetworks[0].FindAllItemsByType<ICity>().ToArray();
        }

        [Fact]
        public async Task LoadSorter_KeepsBestAvailableFirstAndOrdersByLoadBothWays()
        {
            var cities = await SignedInCities();
            // The best-available entry is appended last, so finding it first afterwards shows that
            // the sorter moves it there.
            var list = cities.Cast<object>().Append(new BestAvailableCity()).ToList();
            var sorter = new LoadSorter { SortDirection = ListSortDirection.Ascending };

            list.Sort(sorter.Compare);
            Assert.IsType<BestAvailableCity>(list[0]);
            var loads = list.Skip(1).Cast<ICity>().Select(c => c.Load.Value).ToList();
            Assert.Equal(loads.OrderBy(l => l), loads);

            // Flipping the same sorter to Descending reverses only the cities; the best-available
            // entry stays at the top.
            sorter.SortDirection = ListSortDirection.Descending;
            list.Sort(sorter.Compare);
            Assert.IsType<BestAvailableCity>(list[0]);
            loads = list.Skip(1).Cast<ICity>().Select(c => c.Load.Value).ToList();
            Assert.Equal(loads.OrderByDescending(l => l), loads);
        }

        [Fact]
        public async Task CountrySorter_OrdersByCountryThenCity()
        {
            var cities = (await SignedInCities()).ToList();
            var sorter = new CountrySorter { SortDirection = ListSortDirection.Ascending };

            cities.Sort(sorter.Compare);

            // Expected order built independently: country name first, with city name breaking
            // ties.
            var expected = cities.OrderBy(c => c.CountryName).ThenBy(c => c.CityName).ToList();
            Assert.Equal(expected, cities);
        }

        [Fact]
        public async Task Formatter_ShowsCityAndCountry_HostnameForServers_FastestForBestAvailable()
        {
            var city = (await SignedInCities()).First();
            // The cast requires the first child of a city to be an IServer.
            var server = (IServer)city.Children.First();

            // A city shows as its name, an en dash and its country's name.
            Assert.Equal(city.CityName + " – " + city.CountryName, LocationToStringFormatter.Format(city));
            Assert.Equal(server.Hostname, LocationToStringFormatter.Format(server));
            Assert.Equal(Strings.FastestAvailable, LocationToStringFormatter.Format(new BestAvailableCountry()));
            // Null formats to an empty string instead of throwing.
            Assert.Equal(string.Empty, LocationToStringFormatter.Format(null));
        }
    }
}
