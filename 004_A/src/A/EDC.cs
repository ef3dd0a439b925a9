/*
 * Positions the segments of an alignment by a longest-path pass over its constraint graph in
 * topological order. Every node's value starts at zero and is pushed forward along out-edges by
 * their lengths. When a reached segment is the source of its dominator, the target may be raised
 * and the sweep restarted from the target's place in the order. The two-alignment entry point
 * compacts vertical, then horizontal.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

using A;

namespace A{
	class EDC : CDC {
		public EDC() {
		}
		public virtual void compact(CPC cpc, AlignmentAssignment vertical, AlignmentAssignment horizontal) {
			TBZ.DEBUG(this, 3, "SSP Compaction");
			TBZ.DEBUG(this, 3, "Vertical: ");
			compact(vertical);
			TBZ.DEBUG(this, 3, "Horizontal: ");
			compact(horizontal);
		}
		public virtual void compact(AlignmentAssignment alignment) {
			Graph graph = alignment.getGraph();
			NodeMap valueMap = graph.createNodeMap();
			int[] topSortNumber = new int[graph.nodeCount];
			GraphChecker.getTopologicalNumbering(graph, topSortNumber);
			
			// The node with topological number k is stored at index k, so scanning the array
			// visits every node after its predecessors.
			Node[] topSortedNodeArray = new Node[graph.numberOfNodes]; 
			NodeCursor nodes = graph.nodes();
			while (nodes.ok) {
				Node current = nodes.node;
				valueMap.setDouble(current, 0);
				topSortedNodeArray[topSortNumber[current.index]] = current;
				nodes.next();
			}
			double posValue;
			int i = 0;
			while (i < topSortedNodeArray.Length) {
				Node current = topSortedNodeArray[i];
				posValue = valueMap.getDouble(current);
				ADC segment = alignment.getEntry(current);
				segment.setPosition(SUZ.round(posValue));
				// Any value above 100000 throws, which ends a sweep whose dominator restarts keep
				// raising values.
				if (posValue > 100000) {
					throw new Exception("Compaction did not terminate ...");
				}
				KDC dominator = alignment.getDominator(segment);
				if (dominator != null && dominator.getSource() == segment) {
					Node target = dominator.getTarget().getGraphNode();
					// Example: a source at 10 with distance 4 needs its target at 6 or more. If
					// the target holds 2, it becomes 6 and the sweep resumes from the target's
					// topological index, even when that index is earlier.
					if (valueMap.getDouble(target) < posValue - dominator.getDistance()) {
						valueMap.setDouble(target, posValue - dominator.getDistance());
						i = topSortNumber[target.index];
						continue;
					}
				}
				EdgeCursor edges = current.outEdges();
				while (edges.ok) {
					Edge edge = edges.edge;
					double length = alignment.getLength(edge);
					if (posValue + length > valueMap.getDouble(edge.target)) {
						valueMap.setDouble(edge.target, posValue + length);
					}
					edges.next();
				}
				i++;
			}
			graph.disposeNodeMap(valueMap);
		}
		
		
		public virtual void compact(AlignmentAssignment alignment, NodeMap nodeValues, Node node, double value) {
			nodeValues.setDouble(node, value);
			if (value > 100000) {
				throw new Exception("Compaction did not terminate ...");
			}
		}
	}
}
