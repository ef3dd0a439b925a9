/*
 * Compacts one constraint graph per axis: it gives GW.n per-edge costs, a zero lower bound, a
 * single upper bound and per-node supplies, then copies the node potentials it returns into the
 * segments as coordinates. TJ does the vertical graph first, then the horizontal one. Edges for
 * segment pairs are added only for the solve and removed afterwards, and every map is disposed at
 * the end.
 */
namespace O
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class AAZ : AAt
	{
		public void TJ(AAN context, ARF verticalGraph, ARF horizontalGraph)
		{
			Dt.V(this, 3, "Flow Compaction");
			this.m(verticalGraph);
			this.m(horizontalGraph);
		}
		public void m(ARF constraintGraph)
		{
			Graph graph = constraintGraph.c();
			// Indexed by node.U. Each edge takes its weight from its source's entry and adds it to
			// its target's, so before the node pass the entries sum to zero.
			int[] supply = new int[graph.H];
			Dc costs = graph.pD();
			Dj addedEdges = new Dj();
			int totalWeight = 0;
			DF edges = graph.pp();
			while (edges.S)
			{
				DA edge = edges.g;
				costs.N(edge, (int)constraintGraph.RW(edge));
				int weight = constraintGraph.m(edge);
				supply[edge.M.U] -= weight;
				supply[edge.d.U] += weight;
				totalWeight += weight;
				edges.R();
			}
			Dt.r(this, AAs.D<object, object>("Total weight: ", totalWeight, 495, 'ǚ'));
			// The total weight plus one, e.g. weights 3 and 4 give 8. It is both the per-node
			// supply factor below and the upper bound on every edge.
			int capacity = totalWeight + 1;
			Do nodes = graph.po();
			while (nodes.S)
			{
				ag node = nodes.C;
				supply[node.U] += capacity * node.n - capacity * node.L;
				nodes.R();
			}
			Do pairNodes = graph.po();
			while (pairNodes.S)
			{
				ARl segment = constraintGraph.RW(pairNodes.C);
				ARo pair = constraintGraph.Ry(segment);
				// Only the segment that is pair.b() adds the edge, so each pair adds one edge.
				// These edges come after the weight pass, so they carry a cost but no supply.
				if (pair != null && pair.b() == segment)
				{
					DA pairEdge = graph.P(pair.c().f(), pair.b().f());
					costs.N(pairEdge, (int)pair.a());
					addedEdges.Add(pairEdge);
				}
				pairNodes.R();
			}
			Dc upperBounds = new ConstantValue(capacity);
			Dc lowerBounds = new ZeroValue();
			Ds supplies = RA.n(supply);
			Dc flow = graph.pD();
			Ds potentials = graph.pk();
			GW.n(graph, lowerBounds, upperBounds, costs, supplies, flow, potentials);
			Do results = graph.po();
			while (results.S)
			{
				ARl result = constraintGraph.RW(results.C);
				result.c(potentials.G(results.C));
				results.R();
			}
			DF added = addedEdges.j();
			while (added.S)
			{
				graph.v(added.g);
				added.R();
			}
			graph.Gv(costs);
			graph.Gv(flow);
			graph.Gw(potentials);
		}

		/// <summary>
		/// Returns the same value for any key; used as the upper bound on every edge.
		/// </summary>
		private sealed class ConstantValue : GM
		{
			private readonly int value;

			public ConstantValue(int value)
			{
				this.value = value;
			}

			public override int G(object key)
			{
				return value;
			}
		}
		private sealed class ZeroValue : GM
		{
			public ZeroValue()
			{
			}

			public override int G(object key)
			{
				return 0;
			}
		}
	}
}
