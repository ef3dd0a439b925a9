/*
 * Compacts an alignment by handing current segment positions, edge weights and rounded edge
 * lengths to LJ.reweight, then writing the node integers left in the position map back to the
 * segments. Unless ReWeight is set, an EDC pass first supplies those starting positions.
 */
using zaldaNia.jalsaTro.Algorithms;

using A;

namespace A{
	class PDC : CDC {
		private bool m_reweight;
		
		public PDC() {
		}
		public virtual void compact(CPC cpc, AlignmentAssignment vertical, AlignmentAssignment horizontal) {
			TBZ.DEBUG(this, 3, "Simplex Compaction");
			compact(vertical);
			compact(horizontal);
		}
		public virtual bool ReWeight {
			set {
				m_reweight = value;
			}
		}		
		public virtual void compact(AlignmentAssignment assignment) {
			Graph graph = assignment.getGraph();
			EdgeMap intMap = graph.createEdgeMap();
			EdgeMap dep2Map = graph.createEdgeMap();
			NodeMap assignmentMap = graph.createNodeMap();
			NodeMap outEdgeDepMap = graph.createNodeMap();
			
			NodeCursor nodes = graph.nodes();
			while (nodes.ok) {
				outEdgeDepMap.set(nodes.node, new SV());
				nodes.next();
			}
			EdgeCursor edges = graph.edges();
			while(edges.ok) {
				Edge edge = edges.edge;
				dep2Map.setInt(edge, SUZ.round(assignment.getLength(edge)));
				intMap.setInt(edge, assignment.getWeight(edge));
				edges.next();
			}
			// With ReWeight set, whatever positions the segments already hold are the starting
			// values.
			if (!m_reweight) {
				EDC initial = new EDC();
				initial.compact(assignment);
			}
			nodes = graph.nodes();
			while (nodes.ok) {
				assignmentMap.setInt(nodes.node, assignment.getEntry(nodes.node).getPosition());
				nodes.next();
			}
			nodes = graph.nodes();
			while (nodes.ok) {
				Node node = nodes.node;
				ADC segment = assignment.getEntry(node);
				KDC dominator = assignment.getDominator(segment);
				// Each edge from a dominator's source to its target has its weight replaced with
				// 20000 before the call below.
				if (dominator != null && dominator.source == segment) {
					Edge edge = node.getEdgeTo(dominator.target.getGraphNode());
					intMap.setInt(edge, 20000);
				}
				nodes.next();
			}
			// The node map holds positions going in and is read back as positions afterwards, so
			// its contents after this call decide the result.
			LJ.reweight(graph, assignmentMap, intMap, dep2Map);
			nodes = graph.nodes();
			while (nodes.ok) {
				ADC segment = assignment.getEntry(nodes.node);
				segment.setPosition(assignmentMap.getInt(nodes.node));
				nodes.next();
			}
			// All four maps created at the start are disposed here, whichever path was taken.
			graph.disposeNodeMap(assignmentMap);
			graph.disposeNodeMap(outEdgeDepMap);
			graph.disposeEdgeMap(intMap);
			graph.disposeEdgeMap(dep2Map);
		}
	}
}
