/*
 * Holds an edge together with a source node, a target node and an edge list, all set once in the
 * constructor and handed back unchanged through virtual getters.
 */
using Node = zaldaNia.Algorithms.Node;
using Edge = zaldaNia.Algorithms.Edge;
using EdgeList = zaldaNia.Algorithms.EdgeList;

internal class EdgeEndpointsInfo
{
	private readonly Node source;

	private readonly Node target;

	private EdgeList list;

	private Edge edge;

	internal EdgeEndpointsInfo(Edge edge, Node source, Node target, EdgeList list)
	{
		this.edge = edge;
		this.source = source;
		this.target = target;
		this.list = list;
	}

	internal virtual Edge GetEdge()
	{
		return edge;
	}

	internal virtual Node GetSource()
	{
		return source;
	}

	internal virtual Node GetTarget()
	{
		return target;
	}

	internal virtual EdgeList GetEdges()
	{
		return list;
	}
}
