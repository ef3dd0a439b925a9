/*
 * Keeps removed edges and nodes on two stacks so they can be put back into the same graph instead
 * of being created anew. The Recycle methods remove an element from the graph and push it. The
 * CreateOrReuse methods pop the most recently recycled element and reinsert it, or create a new
 * one when the stack is empty.
 */
using System;

// ReSharper disable once CheckNamespace
internal class GraphElementPool
{
	internal zaldaNia.Algorithms.Edge[] edgePool;

	internal zaldaNia.Algorithms.Node[] nodePool;

	internal int edgePoolCount;

	internal int nodePoolCount;

	private zaldaNia.Algorithms.Graph graph;

	public GraphElementPool(zaldaNia.Algorithms.Graph graph)
	{
		this.graph = graph;
		edgePool = new zaldaNia.Algorithms.Edge[200];
		edgePoolCount = 0;
		nodePool = new zaldaNia.Algorithms.Node[200];
		nodePoolCount = 0;
	}

	public virtual zaldaNia.Algorithms.Edge CreateOrReuseEdge(zaldaNia.Algorithms.Node source, zaldaNia.Algorithms.Node target)
	{
		if (edgePoolCount == 0)
		{
			return graph.CreateEdge(source, target);
		}

		// Reconnects the removed edge to its new endpoints before reinserting it.
		var edge = edgePool[--edgePoolCount];
		graph.ChangeEdge(edge, source, target);
		graph.ReInsertEdge(edge);
		return edge;
	}

	public virtual void RecycleEdge(zaldaNia.Algorithms.Edge edge)
	{
		graph.RemoveEdge(edge);
		// Grows by doubling when full: recycling the 201st edge enlarges the array from 200 to 400
		// entries.
		if (edgePoolCount >= edgePool.Length)
		{
			var array = new zaldaNia.Algorithms.Edge[2 * edgePoolCount];
			Array.Copy(edgePool, 0, array, 0, edgePool.Length);
			edgePool = array;
		}
		edgePool[edgePoolCount++] = edge;
	}

	public virtual zaldaNia.Algorithms.Node CreateOrReuseNode()
	{
		if (nodePoolCount == 0)
		{
			return graph.CreateNode();
		}

		var node = nodePool[--nodePoolCount];
		graph.ReInsertNode(node);
		return node;
	}

	public virtual void RecycleNode(zaldaNia.Algorithms.Node node)
	{
		// Each RecycleEdge removes an edge and lowers the degree, so both loops end once the node
		// has no incident edges. Only then is the node itself removed.
		while (node.InDegree > 0)
		{
			RecycleEdge(node.FirstInEdge);
		}

		while (node.OutDegree > 0)
		{
			RecycleEdge(node.FirstOutEdge);
		}

		graph.RemoveNode(node);
		if (nodePoolCount >= nodePool.Length)
		{
			var array = new zaldaNia.Algorithms.Node[2 * nodePoolCount];
			Array.Copy(nodePool, 0, array, 0, nodePool.Length);
			nodePool = array;
		}

		nodePool[nodePoolCount++] = node;
	}
}
