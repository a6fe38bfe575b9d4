/*
 * Seven sort choices: ascending and descending pairs for country and city, then ping, load and
 * favorited.
 */
namespace CyviNor.Enums
{
	public enum ServerSortOption
	{
		CountryAscending,
		CountryDecending,
		CityAscending,
		CityDecending,
		Ping,
		Load,
		Favorited
	}
}
