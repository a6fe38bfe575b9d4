/*
 * Four animation states numbered 0 to 3, covering connection changes and a resize.
 */
namespace CyviNor.Enums
{
	public enum AnimationState
	{
		Connected,
		Connect,
		Resized,
		Disconnected
	}
}
