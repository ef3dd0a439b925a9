/*
 * Holds one string constant, the lookup key named NodeFaces.
 */
namespace k
{
	internal static class NodeSplitterKeys
	{
		public static readonly string NodeFaces = "y.layout.orthogonal.general.NodeSplitter.NODE_FACES";
	}
}
