/*
 * Declares the static class bbExtensions, which has no members, in its own namespace.
 */
namespace bbExtensionMethods
{
	public static class bbExtensions
	{
	}
}
