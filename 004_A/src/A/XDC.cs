/*
 * Places an alignment's segments by solving a min-cost flow on its constraint graph and reading
 * node potentials back as positions. Costs are rounded edge lengths, every edge gets capacity from
 * zero to m, and supplies come from edge weights plus an m-per-edge term. Dominator pairs get
 * temporary edges, which are removed afterwards.
 */
using zaldaNia.jalsaTro.Algorithms;

using A;

namespace A{
	class XDC : CDC {
		public XDC() {
		}
		public virtual void compact(CPC cpc, AlignmentAssignment vertical, AlignmentAssignment horizontal) {
			TBZ.DEBUG(this, 3, "Flow Compaction");
			compact(vertical);
			compact(horizontal);
		}
		public virtual void compact(AlignmentAssignment assignment) {
			Graph diGraph = assignment.getGraph();
			int[] balance = new int[diGraph.numberOfNodes];
			
			EdgeMap coordMap = diGraph.createEdgeMap();
			SV flowEdges = new SV();
			
			int w = 0;
			EdgeCursor entries = diGraph.edges();
			while (entries.ok) {
				Edge edge = entries.edge;
				coordMap.setInt(edge, SUZ.round(assignment.getLength(edge)));
				int edgeWeight = assignment.getWeight(edge);
				balance[edge.source.index] -= edgeWeight;
				balance[edge.target.index] += edgeWeight;
				w += edgeWeight;
				entries.next();
			}
			TBZ.DEBUG(this, "Total weight: "+w);
			// m exceeds the total weight by one; it is both the capacity of every edge and the
			// extra supply per edge end. Example: a lone edge of weight 3 gives w = 3 and m = 4,
			// so the source balance is -7 and the target's is +7.
			int m = w + 1;
			NodeCursor nodes = diGraph.nodes();
			while (nodes.ok) {
				Node node = nodes.node;
				// Summed over all nodes, the degree terms cancel, as do the weight terms from the
				// loop above, so supplies total zero.
				balance[node.index] += m * node.inDegree - m * node.outDegree;
				nodes.next();
			}
			nodes = diGraph.nodes();
			while (nodes.ok) {
				ADC segment = assignment.getEntry(nodes.node);
				KDC dominator = assignment.getDominator(segment);
				// One edge is added per dominator whose target is this entry. These edges are
				// added after balances are computed, so they carry no supply.
				if (dominator != null && dominator.getTarget() == segment) {
					Edge auxEdge = diGraph.createEdge(dominator.getSource().getGraphNode(), dominator.getTarget().getGraphNode());
					coordMap.setInt(auxEdge, SUZ.round(dominator.getDistance()));
					flowEdges.add(auxEdge);
				}
				nodes.next();
			}
			EdgeMap upperCapacity = new ConstantProvider(m);
			EdgeMap lowerCapacity = new ZeroProvider();
			NodeMap supplyMap = MBZ.fromArray(balance);
			EdgeMap flowMap = diGraph.createEdgeMap();
			NodeMap potentialMap = diGraph.createNodeMap();
			MinCostFlow.solve(diGraph, lowerCapacity, upperCapacity, coordMap, supplyMap, flowMap, potentialMap);
			nodes = diGraph.nodes();
			while (nodes.ok) {
				ADC segment = assignment.getEntry(nodes.node);
				segment.setPosition(potentialMap.getInt(nodes.node));
				nodes.next();
			}
			// The added dominator edges are removed so the alignment's graph keeps only its own
			// edges.
			entries = flowEdges.edges();
			while (entries.ok) {
				diGraph.removeEdge(entries.edge);
				entries.next();
			}
			diGraph.disposeEdgeMap(coordMap);
			diGraph.disposeEdgeMap(flowMap);
			diGraph.disposeNodeMap(potentialMap);
		}

		/// <summary>
		/// Returns the value given at construction for every key; it serves as the upper capacity
		/// of every edge.
		/// </summary>
		private sealed class ConstantProvider : TJ {
			private readonly int value;
			public ConstantProvider(int value) {
				this.value = value;
			}
			public override int getInt(object key) {
				return value;
			}
		}

		private sealed class ZeroProvider : TJ {
			public ZeroProvider() {
			}
			public override int getInt(object key) {
				return 0;
			}
		}
	}
}
