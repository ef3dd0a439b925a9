/*
 * Splits a graph's nodes into groups, writes each node's group index into a caller-supplied map
 * and returns the number of groups. Both S overloads check the count bounds, copy the graph into a
 * TBS, load groupMap (and optional edge data) onto the copy, run XXE or QBS there, and write
 * results back to groupMap through copy.L. P calls GroupByBiconnectedComponents on the graph
 * itself when CEE.T(graph) holds. Otherwise it runs that method once per connected component of a
 * copy and renumbers the results; the method gets its blocks from PEE.
 */
namespace A {
	public class FEE {
		/// <summary>
		/// Orders UBE lists by ascending Count: sizes 3 and 1 compare as 2, so the one-edge list
		/// sorts first.
		/// </summary>
		private sealed class SizeComparer
			: System.Collections.IComparer {
			public SizeComparer() { }
			
			public int Compare(object o1, object o2) {
				return ((UBE) o1).Count - ((UBE) o2).Count;
			}
		}
		
		private FEE() { }
		
		/// <summary>
		/// Returns 0 without writing groupMap when graph.CS holds. The checks run in a fixed order:
		/// min ≤ max, then min ≤ graph.XE, then max &gt; 0. So min 0 with max 0 passes the first
		/// two checks and fails only the third.
		/// </summary>
		public static int S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE groupMap, bool groupingOption, int minGroupCount, int maxGroupCount, OBE edgeData) {
			if (graph.CS) {
				return 0;
			}
			if (minGroupCount > maxGroupCount) {
				throw new System.ArgumentException("minGroupCount (" + minGroupCount + ") " + "must not be greater than maxGroupCount (" + maxGroupCount + ")");
			}
			if (minGroupCount > graph.XE) {
				throw new System.ArgumentException("minGroupCount (" + minGroupCount + ") " + "must not be greater than graph.N() (" + graph.XE + ")");
			}
			if (maxGroupCount <= 0) {
				throw new System.ArgumentException("maxGroupCount (" + maxGroupCount + ") must be greater than 0");
			}
			// Grouping runs on copy. groupMap is first read into groupCopy for the copy's nodes,
			// and results reach groupMap only through copy.L at the end.
			TBS copy = new TBS(graph);
			QX.SE(graph, copy);
			XBE edgeDataCopy = null;
			if (edgeData != null) {
				edgeDataCopy = copy.BC();
				// When edgeData is null, edgeDataCopy stays null and is passed on as null to
				// XXE.S.
				copy.P((JU) copy.ZS(), edgeData, (WBE) edgeDataCopy);
			}
			IEE groupCopy = copy.XS();
			copy.S((JU) copy.IS(), (OBE) groupMap, (WBE) groupCopy);
			XXE grouping = new XXE();
			int count = grouping.S((zaldaNia.jalsaTro.Algorithms.Graph) copy, groupCopy, minGroupCount, maxGroupCount, groupingOption, (OBE) edgeDataCopy);
			copy.L(graph.IS(), groupCopy, groupMap);
			return count;
		}
		
		/// <summary>
		/// Like the overload taking a boolean grouping option, but the allowed ratio
		/// of cut edges to edges in the encapsulated subgraph for cut edges to get
		/// grouped can be set explicitly. Ratios outside [0, 1] are replaced by 0.5.
		/// </summary>
		public static int S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE groupMap, double cutEdgeRatio, int minGroupCount, int maxGroupCount, bool separateExistingGroups) {
			if (graph.CS) {
				return 0;
			}
			if (minGroupCount > maxGroupCount) {
				throw new System.ArgumentException("minGroupCount (" + minGroupCount + ") " + "must not be greater than maxGroupCount (" + maxGroupCount + ")");
			}
			if (minGroupCount > graph.XE) {
				throw new System.ArgumentException("minGroupCount (" + minGroupCount + ") " + "must not be greater than graph.N() (" + graph.XE + ")");
			}
			if (maxGroupCount <= 0) {
				throw new System.ArgumentException("maxGroupCount (" + maxGroupCount + ") must be greater than 0");
			}
			TBS copy = new TBS(graph);
			QX.SE(graph, copy);
			IEE groupCopy = copy.XS();
			copy.S((JU) copy.IS(), (OBE) groupMap, (WBE) groupCopy);
			KDC hider = new KDC(copy);
			hider.I();
			// With separateExistingGroups set, every edge whose endpoints currently carry
			// different group values in groupCopy is passed to hider.J before grouping.
			if (separateExistingGroups) {
				YBE edges = copy.ZS();
				while (edges.O) {
					ABE edge = edges.PE;
					if (groupCopy.J(edge.O) != groupCopy.J(edge.G)) {
						hider.J(edge);
					}
					edges.G();
				}
			}
			QBS grouping = new QBS();
			// Ratios outside the range fall back to 0.5: both -0.2 and 1.3 give 0.5, while 0.0 and
			// 1.0 pass through unchanged.
			if (cutEdgeRatio < 0.0) {
				grouping.S(0.5);
			} else if (cutEdgeRatio > 1.0) {
				grouping.S(0.5);
			} else {
				grouping.S(cutEdgeRatio);
			}
			grouping.T(minGroupCount);
			grouping.R(maxGroupCount);
			int count = grouping.S((zaldaNia.jalsaTro.Algorithms.Graph) copy, groupCopy);
			copy.L(graph.IS(), groupCopy, groupMap);
			return count;
		}
		
		/// <summary>
		/// Groups the nodes of the given graph by the largest biconnected component
		/// they belong to. Each connected component is grouped on its own and the
		/// group indices are numbered consecutively across components.
		/// The groups are stored in the given mapper; the return value is the
		/// number of groups.
		/// </summary>
		public static int P(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE groupMap) {
			if (!CEE.T(graph)) {
				TBS copy = new TBS(graph);
				IEE groupCopy = copy.XS();
				IEE componentMap = copy.XS();
				int componentCount = PEE.S((zaldaNia.jalsaTro.Algorithms.Graph) copy, componentMap);
				VDC hider = new VDC(copy, componentMap);
				hider.D();
				int groupCount = 0;
				int offset = 0;
				for (int component = 0; component < componentCount; component++) {
					System.Nullable<int> key = new System.Nullable<int>(component);
					hider.Q((object) key);
					int count = GroupByBiconnectedComponents(copy, groupCopy);
					// Each component claims at least one index in the numbering, even when the
					// call reports no groups.
					if (count == 0) {
						count = 1;
					}
					groupCount += count;
					// Shifts this pass's indices by the groups already counted. If the first
					// component had 3 groups, the second component's 0 and 1 become 3 and 4.
					REE nodes = copy.IS();
					while (nodes.O) {
						KSE node = nodes.RE;
						groupCopy.G(node, groupCopy.J(node) + offset);
						nodes.G();
					}
					offset = groupCount;
				}
				hider.G();
				copy.L(graph.IS(), groupCopy, groupMap);
				return groupCount;
			}
			return GroupByBiconnectedComponents(graph, groupMap);
		}
		
		private static int GroupByBiconnectedComponents(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE groupMap) {
			IEE representatives = TJC.S(new object[graph.XE]);
			IEE articulationPoints = TJC.S(new bool[graph.XE]);
			XBE edgeComponents = TJC.P(new int[graph.ES]);
			int componentCount = PEE.K(graph, edgeComponents, articulationPoints);
			if (componentCount < 1) {
				return 0;
			}
			UBE[] components = PEE.F(graph, edgeComponents, componentCount);
			// Ascending size matters: representatives are assigned in this order, so larger blocks
			// are written last.
			JVC.S((System.Array) components, new SizeComparer());
			for (int i = 0; i < components.Length; i++) {
				UBE component = components[i];
				if (component.Count > 1) {
					YBE edges = component.DS();
					while (edges.O) {
						ABE edge = edges.PE;
						// Both endpoints take the value from component.JS(). A node in several
						// blocks keeps the value written by the last one, which is the largest
						// after the sort.
						object representative = component.JS();
						representatives.H(edge.O, representative);
						representatives.H(edge.G, representative);
						edges.G();
					}
				}
			}
			IVC groupIds = new VAC();
			int groupCount = 0;
			REE nodes = graph.IS();
			while (nodes.O) {
				object nodeRepresentative = representatives.Q(nodes.RE);
				System.Nullable<int> group;
				// Nodes touched only by one-edge blocks, or by no block, each get a group of their
				// own.
				if (nodeRepresentative == null) {
					group = new System.Nullable<int>(groupCount++);
				} else {
					// groupIds gives every distinct representative one index. With nodes a and b
					// sharing representative r and node c having none, a→0, b→0, c→1, and the
					// method returns 2.
					group = (System.Nullable<int>) groupIds.M(nodeRepresentative);
					if (!group.HasValue) {
						group = new System.Nullable<int>(groupCount++);
						groupIds.D(nodeRepresentative, (object) group);
					}
				}
				groupMap.G(nodes.RE, MAC.P((System.IConvertible) group.Value));
				nodes.G();
			}
			return groupCount;
		}
	}
}
