/*
 * Defines one shared read-only string used as a lookup key.
 */
namespace p
{
	internal static class Gej
	{
		public static readonly string FACES_DPKEY = "y.layout.orthogonal.general.NodeSplitter.NODE_FACES";
	}
}
