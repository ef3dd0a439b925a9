/*
 * Holds one shared, read-only string constant, reachable as NGS.S.
 */
namespace A
{
	internal static class NGS
	{
		public static readonly string S = "y.layout.orthogonal.general.NodeSplitter.NODE_FACES";
	}
}
