/*
 * Reverses graph edges in place: ReverseUpwardEdges flips every edge whose source layer number
 * exceeds its target's and returns them in the graph's edge order, while ReverseEdges flips the
 * edges of a given list again, restoring their earlier direction.
 */
namespace zaldaNia.jalsaTro.Algorithms.Layout.Hierarchic
{
	using zaldaNia.jalsaTro.Algorithms;
	public class EdgeReverser
	{
		public EdgeReverser()
		{
		}
		public static EdgeList ReverseUpwardEdges(Graph graph, INodeMap layerAssignment)
		{
			EdgeList reversedEdges = new EdgeList();
			for (IEdgeCursor edgeIter = graph.GetEdgeCursor(); edgeIter.Ok; edgeIter.Next())
			{
				Edge edge = edgeIter.Edge;
				if (layerAssignment.GetInt(edge.Source) > layerAssignment.GetInt(edge.Target))
				{
					graph.ReverseEdge(edge);
					reversedEdges.AddLast(edge);
				}
			}
			return reversedEdges;
		}

		public virtual void ReverseEdges(Graph graph, EdgeList reversedEdges)
		{
			for (IEdgeCursor iter = reversedEdges.GetEdgeCursor(); iter.Ok; iter.Next())
			{
				graph.ReverseEdge(iter.Edge);
			}
		}
	}
}
