/*
 * Item size mode that either matches the host or is unique; SameAsHost is 0 and the default.
 */
namespace CyviNor.Enums
{
	public enum CarouselItemSizeMode
	{
		SameAsHost,
		Unique
	}
}
