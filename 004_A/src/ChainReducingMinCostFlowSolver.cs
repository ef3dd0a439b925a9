/*
 * Computes a minimum-cost flow from source to sink by reducing each chain to its first edge. The
 * other chain edges are hidden, the first edge takes the chain's capacity, and the library
 * min-cost-flow routine runs on the reduced graph. The graph is then restored and the cost
 * returned. FallbackMinCostFlowSolver reruns a problem here when its own solver throws.
 */
using System;

using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class ChainReducingMinCostFlowSolver : IEdgeLayoutAlgorithm
{
	public virtual int ComputeEdgePath(Graph graph, Node source, Node sink, IEdgeMap costMap, IEdgeMap flowMap, int supply, ObjectArrayList chains, ObjectArrayList chainGroups, IEdgeMap nextEdgeMap, IEdgeMap previousEdgeMap)
	{
		// The hider records every hidden edge so UnhideAll can restore the full graph after the
		// flow is computed.
		LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
		IEdgeMap edgeMap = Maps.CreateHashedEdgeMap();
		for (int i = 0; i < chains.Count; i++)
		{
			FlowEdgeChain chain = (FlowEdgeChain)chains[i];
			Edge[] edges = chain.GetEdges();
			// A chain of three edges with capacity 2 becomes one edge of capacity 2 once its
			// second and third edges are hidden.
			edgeMap.SetInt(edges[0], chain.GetCapacity());
			for (int j = 1; j < edges.Length; j++)
			{
				layoutGraphHider.Hide(edges[j]);
			}
		}
		INodeMap nodeMap = Maps.CreateHashedNodeMap();
		IDataProvider nodeStatus = new SourceSupplyProvider(source, supply, sink);
		int result = NetworkFlows.MinCostFlow(graph, edgeMap, costMap, nodeStatus, flowMap, nodeMap);
		layoutGraphHider.UnhideAll();
		return result;
	}

	private sealed class SourceSupplyProvider : DataProviderAdapter
	{
		private readonly Node source;

		private readonly int supply;

		private readonly Node sink;

		public SourceSupplyProvider(Node source, int supply, Node sink)
		{
			this.source = source;
			this.supply = supply;
			this.sink = sink;
		}

		/// <summary>
		/// Source yields +supply and sink -supply, so they balance; every other node is 0. If
		/// source equals sink, the source branch wins.
		/// </summary>
		public override int GetInt(object dataHolder)
		{
			if (this.source.Equals(dataHolder))
			{
				return this.supply;
			}
			if (this.sink.Equals(dataHolder))
			{
				return -this.supply;
			}
			return 0;
		}
	}
}
