/*
 * Holds one shared string constant, r, naming node faces.
 */
namespace T
{
	internal static class YNh
	{
		public static readonly string r = "y.layout.orthogonal.general.NodeSplitter.NODE_FACES";
	}
}
