/*
 * Supplies per-edge bend and crossing costs for orthogonal layout, scaled from the graph's
 * EdgeBendCostDpKey and EdgeCrossingCostDpKey providers into a shared range. The constructor
 * computes every cost once into a hashed map. GetCost reads that map, falling back to the edge's
 * linked twin in the embedding and then to a cost of 1 for both. RouteToEdges and RouteFromEdges
 * copy an existing cost onto other edges and their twins, so edges added after the map was built
 * can take on the cost of the edge they replace.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Orthogonal;
using System;

internal class OrthogonalEdgeCosts : IEdgeRouter {
	private readonly OrthogonalEdgeCosts.EdgeCost defaultCost;
	private readonly PlanarizedEmbedding embedding;
	private readonly IEdgeMap costs;
	private const double MaxCost = 1000.0;
	private const double CostRange = 100.0;

	/// <summary>
	/// Initializes an easier to use version of the cost provider
	/// </summary>
	/// <param name="graph">the graph to layout</param>
	/// <param name="planarEmbedding">the embedding used to find the linked edge of an edge</param>
	public OrthogonalEdgeCosts(LayoutGraph graph, PlanarizedEmbedding planarEmbedding) {
		// Cost used when no provider exists or when an edge has no entry.
		defaultCost = new OrthogonalEdgeCosts.EdgeCost(1.0, 1.0);
		embedding = planarEmbedding;
		costs = OrthogonalEdgeCosts.CreateCostMap(graph);
	}

	/// <summary>
	/// Obtains the normalized bend and crossing costs of all edges of the graph
	/// </summary>
	/// <param name="graph">the graph whose edge costs are read</param>
	private static IEdgeMap CreateCostMap(LayoutGraph graph) {
		IDataProvider crossingProvider = graph.GetDataProvider(OrthogonalLayout.EdgeCrossingCostDpKey);
		IDataProvider bendProvider = graph.GetDataProvider(OrthogonalLayout.EdgeBendCostDpKey);
		// With neither provider, the map stays null and every edge gets the default cost.
		if (crossingProvider == null && bendProvider == null) {
			return null;
		}
		// Only positive finite values enter the min and max; a missing provider counts as 1 for
		// every edge.
		double minCrossing = double.MaxValue;
		double maxCrossing = 0.0;
		double minBend = double.MaxValue;
		double maxBend = 0.0;
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			double crossing = (crossingProvider == null) ? 1.0 : crossingProvider.GetDouble(edge);
			if (crossing > 0.0 && crossing < double.MaxValue) {
				minCrossing = Math.Min(minCrossing, crossing);
				maxCrossing = Math.Max(maxCrossing, crossing);
			}
			double bend = (bendProvider == null) ? 1.0 : bendProvider.GetDouble(edge);
			if (bend > 0.0 && bend < double.MaxValue) {
				minBend = Math.Min(minBend, bend);
				maxBend = Math.Max(maxBend, bend);
			}
			edgeCursor.Next();
		}
		// If the values stay below 100 in both size and ratio, the smallest becomes 1; otherwise
		// the largest becomes 100. Bend costs 2, 5 and 10 give a factor of 0.5, while costs 1 and
		// 500 give 0.2. A factor of 0 means no positive finite value was seen.
		double bendFactor;
		if (maxBend == 0.0) {
			bendFactor = 0.0;
		} else if (maxBend < 100.0 && maxBend / minBend < 100.0) {
			bendFactor = 1.0 / minBend;
		} else {
			bendFactor = 100.0 / maxBend;
		}
		double crossingFactor;
		if (maxCrossing == 0.0) {
			crossingFactor = 0.0;
		} else if (maxCrossing < 100.0 && maxCrossing / minCrossing < 100.0) {
			crossingFactor = 1.0 / minCrossing;
		} else {
			crossingFactor = 100.0 / maxCrossing;
		}
		IEdgeMap edgeMap = Maps.CreateHashedEdgeMap();
		IEdgeCursor edgeCursor2 = graph.GetEdgeCursor();
		while (edgeCursor2.Ok) {
			Edge edge = edgeCursor2.Edge;
			double crossing = (crossingProvider == null) ? 1.0 : crossingProvider.GetDouble(edge);
			double bend = (bendProvider == null) ? 1.0 : bendProvider.GetDouble(edge);
			// Unbounded costs become 1000, above the scaled range. The rest are rounded up, so 2.5
			// turns into 3 and 0.2 into 1, while 0 stays 0.
			double crossingCost = (crossing == double.MaxValue || crossing == double.PositiveInfinity) ? 1000.0 : (crossing * crossingFactor);
			double bendCost = (bend == double.MaxValue || bend == double.PositiveInfinity) ? 1000.0 : (bend * bendFactor);
			edgeMap.Set(edge, new OrthogonalEdgeCosts.EdgeCost(Math.Ceiling(bendCost), Math.Ceiling(crossingCost)));
			edgeCursor2.Next();
		}
		return edgeMap;
	}

	/// <summary>
	/// Looks up the edge, then its linked edge, then falls back to the default, so both directions
	/// of a pair share one cost.
	/// </summary>
	private OrthogonalEdgeCosts.EdgeCost GetCost(Edge edge) {
		if (costs == null) {
			return defaultCost;
		}
		OrthogonalEdgeCosts.EdgeCost cost = (OrthogonalEdgeCosts.EdgeCost)costs.Get(edge);
		if (cost == null && embedding != null) {
			Edge linkedEdge = embedding.GetLinkedEdge(edge);
			cost = (OrthogonalEdgeCosts.EdgeCost)costs.Get(linkedEdge);
		}
		if (cost != null) {
			return cost;
		}
		return defaultCost;
	}

	public virtual double CrossingCost(Edge edge) {
		return this.GetCost(edge).CrossingCost;
	}

	public virtual double BendCost(Edge edge) {
		return this.GetCost(edge).BendCost;
	}

	public virtual void SetCost(Edge edge, EdgeList edgeList) {
		RouteToEdges(edge, edgeList.ToEdgeArray());
	}

	/// <summary>
	/// Gives each listed edge and its linked edge the cost of edge. Without a map nothing is
	/// stored, because GetCost returns the default anyway.
	/// </summary>
	public virtual void RouteToEdges(Edge edge, Edge[] edges) {
		if (costs == null) {
			return;
		}
		OrthogonalEdgeCosts.EdgeCost icost = this.GetCost(edge);
		for (int i = 0; i < edges.Length; i++) {
			Edge target = edges[i];
			costs.Set(target, icost);
			costs.Set(embedding.GetLinkedEdge(target), icost);
		}
	}

	/// <summary>
	/// Gives edge and its linked edge the cost of the first listed edge, so the array must not be
	/// empty.
	/// </summary>
	public virtual void RouteFromEdges(Edge[] edges, Edge edge) {
		if (costs == null) {
			return;
		}
		OrthogonalEdgeCosts.EdgeCost icost = this.GetCost(edges[0]);
		costs.Set(edge, icost);
		costs.Set(embedding.GetLinkedEdge(edge), icost);
	}

	public virtual void ApplyBends(Edge edge, Face[] sourceFaces, Face[] targetFaces) {
	}

	public virtual void ApplyPorts(Edge edge, Face[] sourceFaces, Face[] targetFaces) {
	}

	private class EdgeCost {
		internal readonly double BendCost;
		internal readonly double CrossingCost;

		internal EdgeCost(double bendCost, double crossingCost) {
			// Negative inputs are clamped to 0.
			BendCost = Math.Max(0.0, bendCost);
			CrossingCost = Math.Max(0.0, crossingCost);
		}
	}
}
