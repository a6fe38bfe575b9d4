/*
 * Internal choice among country, city and server, numbered 0 to 2 in declaration order.
 */
namespace CyviNor.Converters
{
	internal enum LocationToStringType
	{
		Country,
		City,
		Server
	}
}
