/*
 * Keeps a separate constraint graph whose nodes stand for nodes of an input graph, and answers
 * sequence queries from it. J saves the current KRS helper and builds a new one. Install fills it
 * from the sequence graph, placement flags, group markers and layer ranges, then computes an order
 * array and a reachability matrix. H folds the new helper into the saved one and drops the matrix.
 * Q, M and S only read the helper; U and D add in-layer orders as temporary edges and recompute
 * the order. J must run before the readers, and O throws while a saved helper is still pending.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// Supports sequence constraints by modeling them as edges of a separate constraint graph.
	/// </summary>
	internal class VRS : BRS, SRS
	{
		/// <summary>
		/// Key under which Install looks up a layers provider; when none is registered, a layer
		/// constraint is read as the single fixed layer RE.
		/// </summary>
		internal static readonly string Layers = "com.zaldania.layout.hierarchic.incremental.GraphBasedSequenceConstraintSupport.Layers";

		/// <summary>
		/// Passed to every KRS built by J; when true, Install leaves edges between nodes of
		/// different groups where they are.
		/// </summary>
		private readonly bool skipGroupLifting;
		/// <summary>
		/// Current helper, read by Q, M, S, U, D and the comparers; null until J first runs.
		/// </summary>
		private KRS helper;
		/// <summary>
		/// Helper saved by J and consumed by H; non-null only between those two calls.
		/// </summary>
		private KRS previousHelper;

		internal VRS(bool skipGroupLifting) {
			this.skipGroupLifting = skipGroupLifting;
		}

		/// <summary>
		/// Releases all resources for the sequence constraints support.
		/// </summary>
		public virtual void O() {
			// A J without its matching H leaves previousHelper set, and O rejects that state.
			if (previousHelper != null) {
				throw new InvalidOperationException("Internal sequence constraints not disposed.");
			}
			helper = null;
		}

		/// <summary>
		/// Returns whether the first node has to be placed before the second node.
		/// </summary>
		public virtual bool Q(Graph graph, KSE node1, KSE node2) {
			// With no helper there are no constraints, so no pair is ordered.
			if (helper == null) {
				return false;
			}
			// Nodes whose layout data state is GRE.P never take part in ordering.
			if (helper.IsHidden(node1) || helper.IsHidden(node2)) {
				return false;
			}
			KSE mapped1 = helper.GetMapped(node1);
			KSE mapped2 = helper.GetMapped(node2);
			// An unmapped node has no constraint of its own. It precedes a mapped node only when
			// that node is placed last, and it follows a mapped node only when that node is placed
			// first.
			if (mapped1 == null) {
				if (mapped2 == null) {
					return false;
				}
				return helper.GetData(mapped2).IsPlacedLast();
			}
			MoveData data1 = helper.GetData(mapped1);
			if (mapped2 == null) {
				return data1.IsPlacedFirst();
			}
			MoveData data2 = helper.GetData(mapped2);
			// index stays -1 for nodes created after Install numbered the graph, for example by
			// GetOrCreateMapped, and such nodes have no row in reachable. Two such nodes count as
			// ordered only when their placements differ, e.g. 0 and 1 gives true and 1 and 1 gives
			// false.
			if (data1.index <= -1) {
				if (data2.index <= -1) {
					return data1.placement != data2.placement;
				}
				return data2.IsPlacedLast();
			}
			if (data2.index <= -1) {
				return data1.IsPlacedFirst();
			}
			// Entry is true when the distance Install computed from the first mapped node to the
			// second was finite.
			return helper.reachable[data1.index][data2.index];
		}

		/// <summary>
		/// Fills the output arrays with the layer and sequence information for the nodes of the given graph.
		/// </summary>
		public virtual void M(Graph graph, int[] layers, int[] sequences) {
			if (helper == null) {
				// M needs the graph built by J, so calling it before J is an error.
				throw new InvalidOperationException("SequenceConstraintSupport has not been initialized.");
			}
			Graph constraintGraph = helper.mainGraph;
			KSE root = helper.root;
			int[] nodeLayers = new int[constraintGraph.BS];
			int[] nodeSequences = new int[constraintGraph.BS];
			int maxFirstLayer = int.MinValue;
			int minLastLayer = int.MaxValue;
			int maxLayer = int.MinValue;
			IEE componentMap = constraintGraph.XS();
			// AssignLayers runs once for each component id that PEE.S reports, with hider calls on
			// that id before and after each run; hider.D and hider.G enclose the whole loop.
			int componentCount = PEE.S(constraintGraph, componentMap);
			VDC hider = new VDC(constraintGraph, componentMap);
			IEE layerMap = constraintGraph.XS();
			hider.D();
			for (int i = 0; i < componentCount; i++) {
				object component = i;
				hider.Z(component);
				AssignLayers(constraintGraph, layerMap);
				hider.I(component);
			}
			hider.G();
			// Copies the computed layers into an array indexed by node U and records the highest
			// layer.
			for (REE nodes = constraintGraph.IS(); nodes.O; nodes.G()) {
				int layer = layerMap.J(nodes.RE);
				nodeLayers[nodes.RE.U] = layer;
				if (maxLayer < layer) {
					maxLayer = layer;
				}
			}
			constraintGraph.EC(layerMap);
			// A node's sequence value is the lowest layer among the targets of its JE edges, or
			// maxLayer + 1 if it has none, minus its own layer. Example: a node on layer 2 with
			// targets on layers 5 and 4 gets 2; with maxLayer 6 and no targets it gets 5.
			for (REE nodes = constraintGraph.IS(); nodes.O; nodes.G()) {
				KSE node = nodes.RE;
				int limit = maxLayer + 1;
				for (YBE edges = node.JE(); edges.O; edges.G()) {
					int targetIndex = edges.PE.G.U;
					if (limit > nodeLayers[targetIndex]) {
						limit = nodeLayers[targetIndex];
					}
				}
				nodeSequences[node.U] = limit - nodeLayers[node.U];
				MoveData data = helper.GetData(node);
				// Tracks the highest layer of any placed-first node and the lowest layer of any
				// placed-last node; these bound the default slot used below.
				if (data.IsPlacedFirst()) {
					if (maxFirstLayer < nodeLayers[node.U]) {
						maxFirstLayer = nodeLayers[node.U];
					}
				} else if (data.IsPlacedLast()) {
					if (minLastLayer > nodeLayers[node.U]) {
						minLastLayer = nodeLayers[node.U];
					}
				}
			}
			// When root.FE is zero, maxFirstLayer becomes -1, so the default layer is 0.
			if (root.FE == 0) {
				maxFirstLayer = -1;
			}
			// When root.VE is zero, minLastLayer becomes maxLayer + 1, so the default range
			// reaches past the last layer.
			if (root.VE == 0) {
				minLastLayer = maxLayer + 1;
			}
			// Unmapped or hidden nodes get this slot. Example: maxFirstLayer 1 and minLastLayer 4
			// give layer 2 and sequence 2.
			int defaultLayer = maxFirstLayer + 1;
			int defaultSequence = minLastLayer - defaultLayer;
			for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
				KSE node = nodes.RE;
				KSE mapped = helper.GetMapped(node);
				// Hidden nodes are treated like unmapped ones even when they have a mapped node.
				int index = mapped != null && !helper.IsHidden(node) ? mapped.U : -1;
				if (index <= -1) {
					layers[node.U] = defaultLayer;
					sequences[node.U] = defaultSequence;
				} else {
					layers[node.U] = nodeLayers[index];
					sequences[node.U] = nodeSequences[index];
				}
			}
		}

		/// <summary>
		/// Gives each node one more than the highest layer among the sources of its DE edges, or 0
		/// when it has none. A source's layer must already be stored when its target is reached, so
		/// the order from ISE.S must list sources first.
		/// </summary>
		private static void AssignLayers(Graph graph, IEE layerMap) {
			VSE order = ISE.S(graph);
			for (REE nodes = order.OS(); nodes.O; nodes.G()) {
				KSE node = nodes.RE;
				int layer = -1;
				for (YBE edges = node.DE(); edges.O; edges.G()) {
					int sourceLayer = layerMap.J(edges.PE.O);
					if (layer < sourceLayer) {
						layer = sourceLayer;
					}
				}
				layerMap.G(node, layer + 1);
			}
		}

		/// <summary>
		/// Returns the sequence constraints as pairs of original nodes.
		/// </summary>
		public virtual DES S(Graph graph) {
			if (helper == null) {
				// With no helper, S returns PAC.cdw and nothing is built.
				return PAC.cdw;
			}
			Graph constraintGraph = helper.mainGraph;
			DBE constraints = new IES(constraintGraph.SS);
			for (YBE edges = constraintGraph.ZS(); edges.O; edges.G()) {
				// Only edges marked as constraints are reported. Structural edges, such as
				// begin-to-end or layer-chain edges, are left out.
				if (!helper.IsConstraintEdge(edges.PE)) {
					continue;
				}
				KSE source = helper.GetData(edges.PE.O).node;
				KSE target = helper.GetData(edges.PE.G).node;
				// Pairs are skipped when either end has no original node or that node's H is null.
				if (source == null || source.H == null || target == null || target.H == null) {
					continue;
				}
				// Each constraint is a two-element array, source first and target second.
				constraints.M(new KSE[] { source, target });
			}
			return constraints;
		}

		/// <summary>
		/// Adds the in-layer orders as constraints and reorders the layers if the constraints had to be relaxed.
		/// </summary>
		public virtual void U(Graph graph, WVE layers, GVE layoutData) {
			if (helper == null) {
				return;
			}
			// Whether filtering applies depends on the DVE.SC key being registered, but the filter
			// itself is read from DVE.QC.
			bool hasFilter = graph.RE(DVE.SC) != null;
			OBE filter = hasFilter ? graph.RE(DVE.QC) : null;
			// AddSequenceConstraints returns true only when the added orders created a cycle and
			// had to be relaxed. Otherwise the layers already agree with the constraints and stay
			// as they are.
			if (!AddSequenceConstraints(new TRS(layers), null, filter)) {
				return;
			}
			IComparer comparer = new CRS(this);
			// A single buffer is reused for all layers and grows to the size of the largest one.
			KSE[] buffer = new KSE[0];
			for (int i = 0, count = layers.V(); i < count; i++) {
				MBE nodes = layers.R(i).Q;
				if (buffer.Length < nodes.Count) {
					buffer = new KSE[nodes.Count];
				}
				int size = 0;
				// The layer's nodes are copied out and sorted by the helper's order. They are then
				// written back into the same list cells, so the list keeps its cells and only
				// their contents change.
				for (QEE cell = nodes.LE; cell != null; cell = cell.T()) {
					buffer[size++] = (KSE)cell.K;
				}
				TLE.Z((Array)buffer, 0, size, comparer);
				size = 0;
				for (QEE cell = nodes.LE; cell != null; cell = cell.T()) {
					cell.K = buffer[size++];
				}
				layers.R(i).D(nodes);
			}
		}

		/// <summary>
		/// Adds the given in-layer orders as constraints and returns a comparer for the resulting sequence.
		/// </summary>
		public virtual IComparer D(Graph graph, MBE[] layers, int[] order) {
			// D needs the graph built by J, so calling it before J is an error.
			if (helper == null) {
				throw new InvalidOperationException("SequenceConstraintSupport has not been initialized.");
			}
			bool hasFilter = graph.RE(DVE.SC) != null;
			// The cycle result is ignored here. The returned comparer reads the updated order
			// either way.
			AddSequenceConstraints(new LRS(layers), order, hasFilter ? graph.RE(DVE.QC) : null);
			// The comparer reads owner.helper on every comparison, so it follows any later change
			// to the helper.
			return new NRS(this);
		}

		/// <summary>
		/// Reuses an existing mapped node so that repeated pairs share one constraint-graph node.
		/// </summary>
		private static KSE GetOrCreateMapped(KSE node, KRS helper) {
			KSE mapped = helper.GetMapped(node);
			if (mapped != null) {
				return mapped;
			}
			return helper.CreateMapped(node);
		}

		private static bool IsFilteredOut(KSE node, OBE filter) {
			// With a null filter no node is filtered out; otherwise a node is out when filter.M is
			// false for it.
			return filter != null && !filter.M(node);
		}

		/// <summary>
		/// Adds an edge from each earlier node to each later node of every layer. If this makes the
		/// graph cyclic, it relaxes the edges by cost and stores the new order in helper.order.
		/// Returns whether relaxation was needed.
		/// </summary>
		private bool AddSequenceConstraints(HG layers, int[] order, OBE filter) {
			Graph constraintGraph = helper.mainGraph;
			bool hadCycles = false;
			// Reuses helper.order and grows it only when it is shorter than constraintGraph.BS.
			int[] topologicalOrder = helper.order;
			if (topologicalOrder.Length < constraintGraph.BS) {
				topologicalOrder = new int[constraintGraph.BS];
			}
			// The existing constraints must already pass ISE.S before new ones are added; a false
			// result is treated as cyclic constraints.
			if (!ISE.S(constraintGraph, topologicalOrder)) {
				throw new ArgumentException("Cyclic sequence constraints!");
			}
			MBE addedEdges = new MBE();
			XBE addedMarks = constraintGraph.BC();
			XBE filteredMarks = constraintGraph.BC();
			while (layers.I) {
				MBE nodes = (MBE)layers.Z();
				// A layer with fewer than two nodes implies no pairwise order.
				if (nodes.Count < 2) {
					continue;
				}
				KSE[] sorted = new KSE[nodes.Count];
				nodes.GE((Array)sorted);
				// When an order array is given, nodes are first sorted by order[node.U], so edges
				// run from lower to higher values.
				if (order != null) {
					TLE.Z((Array)sorted, (IComparer)new PRS(order));
				}
				// Every pair i < j adds one edge, so a layer of n nodes adds n(n-1)/2 edges; 4
				// nodes add 6.
				for (int i = 0; i < sorted.Length - 1; i++) {
					KSE first = sorted[i];
					bool firstFiltered = IsFilteredOut(first, filter);
					KSE mappedFirst = GetOrCreateMapped(first, helper);
					for (int j = i + 1; j < sorted.Length; j++) {
						KSE second = sorted[j];
						bool secondFiltered = IsFilteredOut(second, filter);
						KSE mappedSecond = GetOrCreateMapped(second, helper);
						ABE edge = constraintGraph.ZE(mappedFirst, mappedSecond);
						// An edge is marked filtered only when both of its ends are filtered out.
						filteredMarks.U(edge, firstFiltered && secondFiltered);
						addedMarks.U(edge, true);
						addedEdges.M(edge);
					}
				}
			}
			// GetOrCreateMapped may have added nodes, so the array is checked again.
			if (topologicalOrder.Length < constraintGraph.BS) {
				topologicalOrder = new int[constraintGraph.BS];
			}
			if (!ISE.S(constraintGraph, topologicalOrder)) {
				hadCycles = true;
				XBE costs = constraintGraph.BC();
				// Existing edges cost 2k, where k is the number of added edges. Added edges with a
				// kept end cost 1, and added edges between two filtered nodes cost 2k·2k. Example:
				// k = 3 gives 1, 6 and 36. The costs are then handed to NRE.L.
				double lowCost = 1d;
				double defaultCost = 2 * addedEdges.Count;
				double highCost = defaultCost * 2d * addedEdges.Count;
				for (YBE edges = constraintGraph.ZS(); edges.O; edges.G()) {
					ABE edge = edges.PE;
					if (!addedMarks.M(edge)) {
						costs.O(edge, defaultCost);
					} else if (!filteredMarks.M(edge)) {
						costs.O(edge, lowCost);
					} else {
						costs.O(edge, highCost);
					}
				}
				NRE.L(constraintGraph, (OBE)costs);
				// The order is recomputed after NRE.L, and the result of this second call is not
				// checked.
				ISE.S(constraintGraph, topologicalOrder);
			}
			helper.order = topologicalOrder;
			constraintGraph.SC(addedMarks);
			constraintGraph.SC(filteredMarks);
			// Each recorded edge whose H is still non-null is passed to ME. This happens only
			// after the order has been stored in helper.order.
			HG cursor = addedEdges.HE();
			while (cursor.I) {
				ABE edge = (ABE)cursor.Z();
				if (edge.H != null) {
					constraintGraph.ME(edge);
				}
			}
			return hadCycles;
		}

		/// <summary>
		/// Merges the temporarily installed constraints into the previous ones and releases the reachability data.
		/// </summary>
		public virtual void H(Graph graph, GVE layoutData, bool applyFilter) {
			// Merge runs on the saved helper with the new one as argument and returns the saved
			// instance. The older KRS object therefore stays current and takes in any nodes it
			// lacked.
			if (previousHelper != null) {
				helper = previousHelper.Merge(helper);
				previousHelper = null;
			}
			// Only the reachability matrix is released; order stays for the comparers.
			helper.Release();
		}

		/// <summary>
		/// Builds and installs the constraint graph for the given graph.
		/// </summary>
		public virtual void J(Graph graph, GVE layoutData, bool applyFilter) {
			// Keeps the old helper so that H can merge the two.
			previousHelper = helper;
			helper = new KRS(graph, layoutData, applyFilter, skipGroupLifting);
			helper.Install();
		}

		private sealed class CRS : IComparer {
			private readonly VRS owner;

			public CRS(VRS owner) {
				this.owner = owner;
			}

			public int Compare(object o1, object o2) {
				// Every compared node must have a mapped node, because GetOrder reads order at
				// that node's U.
				return TLE.I(owner.helper.GetOrder((KSE)o1), owner.helper.GetOrder((KSE)o2));
			}
		}

		private sealed class NRS : IComparer {
			private readonly VRS owner;

			public NRS(VRS owner) {
				this.owner = owner;
			}

			public int Compare(object o1, object o2) {
				return TLE.I(owner.helper.GetOrder((KSE)o1), owner.helper.GetOrder((KSE)o2));
			}
		}

		private sealed class PRS : IComparer {
			private readonly int[] values;

			public PRS(int[] values) {
				this.values = values;
			}

			public int Compare(object o1, object o2) {
				// Compares nodes by the values array indexed by each node's U.
				return TLE.I(values[((KSE)o1).U], values[((KSE)o2).U]);
			}
		}

		/// <summary>
		/// Enumerates an array once; Z throws after the end, and Q is not supported.
		/// </summary>
		private sealed class LRS : HG {
			private readonly object[] items;
			private int position;

			internal LRS(object[] items) {
				this.items = items;
				position = 0;
			}

			public bool I {
				get { return position < items.Length; }
			}

			public object Z() {
				if (!I) {
					throw new InvalidOperationException();
				}
				return items[position++];
			}

			public void Q() {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Enumerates each layer's Q list in index order, reading the layer count again on every
		/// check.
		/// </summary>
		private sealed class TRS : HG {
			private readonly WVE layers;
			private int position;

			internal TRS(WVE layers) {
				this.layers = layers;
				position = 0;
			}

			public bool I {
				get { return position < layers.V(); }
			}

			public object Z() {
				if (!I) {
					throw new InvalidOperationException();
				}
				return layers.R(position++).Q;
			}

			public void Q() {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Holds the constraint graph and the mapping between original nodes and constraint graph nodes.
		/// </summary>
		private sealed class KRS {
			/// <summary>
			/// Placement values are combined with | and &amp; as bit flags, so 3 means some
			/// descendant is first and some is last.
			/// </summary>
			internal const sbyte PlacedFirst = 1;
			internal const sbyte PlacedLast = 2;
			internal readonly Graph mainGraph;
			/// <summary>
			/// Maps each constraint-graph node to its MoveData.
			/// </summary>
			private readonly IEE dataMap;
			/// <summary>
			/// Marks which constraint-graph edges count as constraints; other edges only carry
			/// structure.
			/// </summary>
			private readonly XBE constraintEdges;
			/// <summary>
			/// Maps original nodes to constraint-graph nodes.
			/// </summary>
			private readonly IVC nodeMapping;
			private readonly Graph graph;
			private readonly GVE layoutData;
			private readonly bool applyFilter;
			private readonly bool skipGroupLifting;
			/// <summary>
			/// Indexed by constraint-graph node U; filled from ISE.S, read by GetOrder and reused
			/// by AddSequenceConstraints.
			/// </summary>
			internal int[] order;
			internal bool[][] reachable;
			/// <summary>
			/// Node with no original node; Merge attaches edges to it when an edge end has no
			/// original.
			/// </summary>
			internal KSE root;

			internal KRS(Graph graph, GVE layoutData, bool applyFilter, bool skipGroupLifting) {
				this.graph = graph;
				this.layoutData = layoutData;
				this.applyFilter = applyFilter;
				this.skipGroupLifting = skipGroupLifting;
				mainGraph = new Graph();
				dataMap = mainGraph.XS();
				constraintEdges = mainGraph.BC();
				nodeMapping = new VAC();
				root = null;
			}

			internal bool IsHidden(KSE node) {
				HVE nodeData = layoutData.T(node);
				return nodeData != null && GRE.P == nodeData.SE;
			}

			/// <summary>
			/// Nodes without an original node are never hidden.
			/// </summary>
			private bool IsHidden(MoveData data) {
				if (data.node != null) {
					HVE nodeData = layoutData.T(data.node);
					return nodeData != null && GRE.P == nodeData.SE;
				}
				return false;
			}

			internal bool IsConstraintEdge(ABE edge) {
				return constraintEdges.M(edge);
			}

			internal int GetOrder(KSE node) {
				return order[GetMapped(node).U];
			}

			/// <summary>
			/// Copies into this helper every node of other that has an original node not yet mapped
			/// here. The same MoveData instance is stored, not a copy.
			/// </summary>
			internal KRS Merge(KRS other) {
				DBE firstNodes = new IES();
				DBE lastNodes = new IES();
				Graph otherGraph = other.mainGraph;
				for (REE nodes = otherGraph.IS(); nodes.O; nodes.G()) {
					MoveData data = other.GetData(nodes.RE);
					if (data.node == null || GetMapped(data.node) != null) {
						continue;
					}
					KSE copy = mainGraph.IE();
					nodeMapping.D(data.node, copy);
					dataMap.H(copy, data);
					if (data.placement == PlacedFirst) {
						firstNodes.M(copy);
					} else if (data.placement == PlacedLast) {
						lastNodes.M(copy);
					}
				}
				// Each newly added first node gets an edge to every non-first node, including
				// root, unless first.OE(node) already returns an edge.
				for (int i = 0, count = firstNodes.Count; i < count; i++) {
					KSE first = (KSE)firstNodes.NS(i);
					for (REE nodes = mainGraph.IS(); nodes.O; nodes.G()) {
						KSE node = nodes.RE;
						if (GetData(node).placement == PlacedFirst || first.OE(node) != null) {
							continue;
						}
						constraintEdges.U(mainGraph.ZE(first, node), true);
					}
				}
				// Mirror case: every non-last node gets an edge into each newly added last node.
				for (int i = 0, count = lastNodes.Count; i < count; i++) {
					KSE last = (KSE)lastNodes.NS(i);
					for (REE nodes = mainGraph.IS(); nodes.O; nodes.G()) {
						KSE node = nodes.RE;
						if (GetData(node).placement == PlacedLast || node.OE(last) != null) {
							continue;
						}
						constraintEdges.U(mainGraph.ZE(node, last), true);
					}
				}
				// Re-creates other's edges between mapped counterparts and keeps the constraint
				// mark. An end without an original node becomes this root, and edges with no
				// original at either end are dropped.
				for (YBE edges = otherGraph.ZS(); edges.O; edges.G()) {
					ABE edge = edges.PE;
					MoveData sourceData = other.GetData(edge.O);
					MoveData targetData = other.GetData(edge.G);
					if (sourceData.node == null) {
						if (targetData.node == null) {
							continue;
						}
						KSE target = GetMapped(targetData.node);
						if (root.OE(target) == null) {
							constraintEdges.U(mainGraph.ZE(root, target), other.IsConstraintEdge(edge));
						}
						continue;
					}
					KSE source = GetMapped(sourceData.node);
					if (targetData.node == null) {
						if (source.OE(root) == null) {
							constraintEdges.U(mainGraph.ZE(source, root), other.IsConstraintEdge(edge));
						}
						continue;
					}
					KSE mappedTarget = GetMapped(targetData.node);
					if (source.OE(mappedTarget) == null) {
						constraintEdges.U(mainGraph.ZE(source, mappedTarget), other.IsConstraintEdge(edge));
					}
				}
				// Grows order if needed and throws when the merged graph fails ISE.S.
				if (order.Length < mainGraph.BS) {
					order = new int[mainGraph.BS];
				}
				if (!ISE.S(mainGraph, order)) {
					throw new ArgumentException("Cyclic sequence constraints!");
				}
				return this;
			}

			internal void Install() {
				// The sequence graph, its node lookup and its place-first data all come from
				// providers registered on graph; the first three lookups are required.
				OBE sequenceGraphProvider = graph.RE(ORS.S);
				Graph sequenceGraph = (Graph)sequenceGraphProvider.Q(graph);
				IVC sequenceNodes = (IVC)sequenceGraph.RE(BRS.S).Q(null);
				OBE placeFirstProvider = sequenceGraph.RE(BRS.P);
				IEE sequenceToMain = sequenceGraph.XS();
				IAC visited = new IAC();
				OBE idProvider = graph.RE(ADE.S);
				OBE layersProvider = graph.RE(VRS.Layers);
				WVE layers = layersProvider != null ? (WVE)layersProvider.Q(graph) : null;
				// Layer range of each graph node, indexed by U; null means unconstrained.
				KIE.RIE[] ranges = new KIE.RIE[graph.XE];
				int maxLayer = -1;
				for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
					HVE nodeData = layoutData.T(nodes.RE);
					KSE node;
					// Begin and end markers (GRE.D, GRE.J) stand in for their owner nodeData.O and
					// contribute no range.
					if (nodeData != null && (GRE.D == nodeData.SE || GRE.J == nodeData.SE)) {
						node = nodeData.O;
						nodeData = null;
					} else {
						node = nodes.RE;
					}
					KIE.RIE range = null;
					if (nodeData != null) {
						KIE layerConstraint = nodeData.V;
						if (layerConstraint != null) {
							// Without a layers provider the constraint is a single layer [RE, RE];
							// with one, TE maps it into a range that may be null. maxLayer keeps
							// the highest top.
							if (layers == null) {
								int layer = layerConstraint.RE;
								range = new KIE.RIE(layer, layer);
								if (layer > maxLayer) {
									maxLayer = layer;
								}
							} else {
								ACE layerInfo = layers.R(nodeData.M).V;
								range = layerConstraint.TE(layerInfo);
								if (range != null && range.P() > maxLayer) {
									maxLayer = range.P();
								}
							}
						}
					}
					ranges[nodes.RE.U] = range;
					// Several markers can share one owner, and visited makes sure that owner is
					// mapped only once.
					if (visited.Contains(node)) {
						continue;
					}
					visited.M(node);
					// Sequence nodes are keyed by the ADE.S id when that provider exists,
					// otherwise by the node itself.
					object sequenceNode = sequenceNodes.M(idProvider != null ? idProvider.Q(node) : node);
					// A constraint node is created only when the node has a sequence node or a
					// layer range.
					if (sequenceNode == null && range == null) {
						continue;
					}
					KSE mapped = CreateMapped(node);
					MoveData data = GetData(mapped);
					data.node = node;
					if (sequenceNode == null) {
						continue;
					}
					object placeFirst = placeFirstProvider.Q(sequenceNode);
					// true means first and false means last; any other value, such as null, leaves
					// the placement at 0.
					if (true.Equals(placeFirst)) {
						data.placement = PlacedFirst;
					} else if (false.Equals(placeFirst)) {
						data.placement = PlacedLast;
					}
					sequenceToMain.H(sequenceNode, mapped);
				}

				// Copies sequence edges whose ends are both mapped. Edges are skipped when both
				// ranges are known and disjoint, e.g. [0,2] and [3,5]; [0,2] and [2,4] are kept.
				for (YBE edges = sequenceGraph.ZS(); edges.O; edges.G()) {
					KSE source = (KSE)sequenceToMain.Q(edges.PE.O);
					KSE target = (KSE)sequenceToMain.Q(edges.PE.G);
					if (source == null || target == null) {
						continue;
					}
					KSE sourceNode = GetData(source).node;
					// A range is used only for nodes whose H is graph, since ranges is indexed by
					// that graph's node U.
					KIE.RIE sourceRange = sourceNode.H == graph ? ranges[sourceNode.U] : null;
					KSE targetNode = GetData(target).node;
					KIE.RIE targetRange = targetNode.H == graph ? ranges[targetNode.U] : null;
					if (sourceRange != null && targetRange != null && !Intersects(sourceRange, targetRange)) {
						continue;
					}
					constraintEdges.U(mainGraph.ZE(source, target), true);
				}
				sequenceGraph.EC(sequenceToMain);

				root = mainGraph.IE();
				dataMap.H(root, new MoveData());
				VKE hierarchy = (VKE)graph.RE(DVE.M).Q(graph);
				// Unless skipped, moves each edge whose ends have different PC values so that it
				// joins nodes at one level.
				if (!skipGroupLifting && hierarchy.BC) {
					for (YBE edges = mainGraph.ZS(); edges.O; edges.G()) {
						ABE edge = edges.PE;
						KSE sourceNode = GetData(edge.O).node;
						KSE targetNode = GetData(edge.G).node;
						KSE sourceParent = hierarchy.PC(sourceNode);
						KSE targetParent = hierarchy.PC(targetNode);
						if (sourceParent == targetParent) {
							continue;
						}
						if (sourceParent != null && targetParent != null) {
							// lift the edge to the children of the common ancestor
							DBE sourcePath = new IES();
							sourcePath.M(sourceNode);
							IAC ancestors = new IAC();
							KSE current = sourceParent;
							while (current != null) {
								sourcePath.M(current);
								ancestors.M(current);
								current = hierarchy.PC(current);
							}
							sourcePath.M(null);
							ancestors.M(null);
							current = targetNode;
							while (!ancestors.Contains(hierarchy.PC(current))) {
								current = hierarchy.PC(current);
							}
							KSE targetAncestor = current;
							KSE commonAncestor = hierarchy.PC(current);
							KSE sourceAncestor = (KSE)sourcePath.NS(sourcePath.IndexOf(commonAncestor) - 1);
							// If both ends lift to the same ancestor, the edge is passed to ME and
							// not redirected.
							if (sourceAncestor == targetAncestor) {
								mainGraph.ME(edge);
								continue;
							}
							KSE newTarget = GetMapped(targetAncestor);
							if (newTarget == null) {
								newTarget = CreateMapped(targetAncestor);
								GetData(newTarget).node = targetAncestor;
							}
							KSE newSource = GetMapped(sourceAncestor);
							if (newSource == null) {
								newSource = CreateMapped(sourceAncestor);
								GetData(newSource).node = sourceAncestor;
							}
							mainGraph.HE(edge, newSource, newTarget);
						} else if (sourceParent != null) {
							// Only the source has a PC value, so the source end moves to its
							// topmost PC ancestor. If that ancestor is already the target, the
							// edge is passed to ME.
							KSE top = sourceParent;
							while (sourceParent != null) {
								top = sourceParent;
								sourceParent = hierarchy.PC(sourceParent);
							}
							KSE newSource = GetMapped(top);
							if (newSource == null) {
								newSource = CreateMapped(top);
								GetData(newSource).node = top;
							}
							if (edge.G == newSource) {
								mainGraph.ME(edge);
							} else {
								mainGraph.HE(edge, newSource, edge.G);
							}
						} else {
							// Mirror case for a target-only PC chain.
							KSE top = targetParent;
							while (targetParent != null) {
								top = targetParent;
								targetParent = hierarchy.PC(targetParent);
							}
							KSE newTarget = GetMapped(top);
							if (newTarget == null) {
								newTarget = CreateMapped(top);
								GetData(newTarget).node = top;
							}
							if (edge.O == newTarget) {
								mainGraph.ME(edge);
							} else {
								mainGraph.HE(edge, edge.O, newTarget);
							}
						}
					}
				}

				if (applyFilter) {
					OBE filter = graph.RE(DVE.QC);
					if (filter != null) {
						DBE removedEdges = new IES(mainGraph.SS);
						for (YBE edges = mainGraph.ZS(); edges.O; edges.G()) {
							ABE edge = edges.PE;
							KSE sourceNode = GetData(edge.O).node;
							KSE targetNode = GetData(edge.G).node;
							// An edge is removed only when both ends have a non-null H and
							// filter.M is false for both. Placements are then cleared for nodes
							// the filter rejects.
							if (filter.M(sourceNode) || sourceNode.H == null || filter.M(targetNode) || targetNode.H == null) {
								continue;
							}
							removedEdges.M(edge);
						}
						for (int i = 0, count = removedEdges.Count; i < count; i++) {
							mainGraph.ME((ABE)removedEdges.NS(i));
						}
						for (REE nodes = mainGraph.IS(); nodes.O; nodes.G()) {
							MoveData data = GetData(nodes.RE);
							if (data.placement != 0 && !filter.M(data.node)) {
								data.placement = 0;
							}
						}
					}
				}

				IVC beginMarkers = new VAC();
				IVC endMarkers = new VAC();
				DBE groups = new IES();
				IAC groupSet = new IAC();
				// Collects begin and end markers per owner and records groups in first-seen order.
				// It also makes sure every owner, or plain node, has a mapped node whose data
				// points back to it.
				for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
					KSE node = nodes.RE;
					HVE nodeData = layoutData.T(node);
					KSE owner;
					bool isMarker;
					if (nodeData != null && nodeData.SE == GRE.D) {
						owner = nodeData.O;
						DBE markers = (DBE)beginMarkers.M(owner);
						if (markers == null) {
							markers = new IES();
							beginMarkers.D(owner, markers);
						}
						markers.M(node);
						isMarker = true;
					} else if (nodeData != null && nodeData.SE == GRE.J) {
						owner = nodeData.O;
						DBE markers = (DBE)endMarkers.M(owner);
						if (markers == null) {
							markers = new IES();
							endMarkers.D(owner, markers);
						}
						markers.M(node);
						isMarker = true;
					} else {
						owner = node;
						isMarker = false;
					}
					if (isMarker && !groupSet.Contains(owner)) {
						groups.M(owner);
						groupSet.M(owner);
					}
					KSE mapped = GetMapped(owner);
					if (mapped == null) {
						mapped = CreateMapped(owner);
					}
					GetData(mapped).node = owner;
				}

				IVC groupBegins = new VAC();
				IVC groupEnds = new VAC();
				for (int i = 0, count = groups.Count; i < count; i++) {
					KSE group = (KSE)groups.NS(i);
					KSE mappedGroup = GetMapped(group);
					MoveData groupData = GetData(mappedGroup);
					// A group's own placement is handed down to descendants that have none.
					if (groupData.placement != 0) {
						PropagatePlacement(hierarchy, hierarchy.NC(group), groupData.placement);
					}
					KSE begin = mainGraph.IE();
					dataMap.H(begin, new MoveData());
					groupBegins.D(group, begin);
					// The begin node takes over the group node's incoming edges and keeps their
					// constraint marks.
					for (YBE edges = mappedGroup.DE(); edges.O; edges.G()) {
						ABE edge = edges.PE;
						KSE source = edge.O;
						if (source.OE(begin) != null) {
							continue;
						}
						ABE copy = mainGraph.ZE(source, begin);
						constraintEdges.U(copy, constraintEdges.M(edge));
					}
					int minLayer = int.MaxValue;
					DBE markerList = (DBE)beginMarkers.M(group);
					KSE[] markerArray = (KSE[])((DES)markerList).GE((Array)new KSE[markerList.Count]);
					// All begin markers map to the begin node, which records the marker on the
					// lowest layer M as its node.
					for (int j = 0; j < markerArray.Length; j++) {
						nodeMapping.D(markerArray[j], begin);
						int layer = layoutData.T(markerArray[j]).M;
						if (minLayer > layer) {
							minLayer = layer;
							GetData(begin).node = markerArray[j];
						}
					}
					KSE end = mainGraph.IE();
					dataMap.H(end, new MoveData());
					groupEnds.D(group, end);
					// The end node takes over outgoing edges in the same way, and a plain edge
					// from begin to end follows.
					for (YBE edges = mappedGroup.JE(); edges.O; edges.G()) {
						ABE edge = edges.PE;
						KSE target = edge.G;
						if (target.GE(end) != null) {
							continue;
						}
						ABE copy = mainGraph.ZE(end, target);
						constraintEdges.U(copy, constraintEdges.M(edge));
					}
					minLayer = int.MaxValue;
					markerList = (DBE)endMarkers.M(group);
					markerArray = (KSE[])((DES)markerList).GE((Array)new KSE[markerList.Count]);
					for (int j = 0; j < markerArray.Length; j++) {
						nodeMapping.D(markerArray[j], end);
						int layer = layoutData.T(markerArray[j]).M;
						if (minLayer > layer) {
							minLayer = layer;
							GetData(end).node = markerArray[j];
						}
					}
					mainGraph.ZE(begin, end);
				}
				// Once begin and end exist, each group's own mapped node is passed to QE and its
				// mapping entry to nodeMapping.J.
				for (int i = 0, count = groups.Count; i < count; i++) {
					KSE group = (KSE)groups.NS(i);
					mainGraph.QE(GetMapped(group));
					nodeMapping.J(group);
				}

				IVC placementCache = new VAC();
				IEE groupedNodes = mainGraph.XS();
				for (int i = 0, count = groups.Count; i < count; i++) {
					KSE group = (KSE)groups.NS(i);
					KSE begin = (KSE)groupBegins.M(group);
					KSE end = (KSE)groupEnds.M(group);
					int groupPlacement = GetGroupPlacement(group, hierarchy, layoutData);
					// When the group is uniformly placed, all its mapped descendants are flagged
					// as grouped.
					if (groupPlacement != 0) {
						for (REE descendants = hierarchy.SC(group).OS(); descendants.O; descendants.G()) {
							KSE mapped = GetMapped(descendants.RE);
							if (mapped != null) {
								groupedNodes.U(mapped, true);
							}
						}
					}
					// Begin is placed first if any descendant is first; end is also placed first
					// when the whole group is first. The last case mirrors this.
					if ((GetDescendantPlacements(group, placementCache, hierarchy) & PlacedFirst) != 0) {
						GetData(begin).placement = PlacedFirst;
						if (groupPlacement == PlacedFirst) {
							GetData(end).placement = PlacedFirst;
						}
					}
					if ((GetDescendantPlacements(group, placementCache, hierarchy) & PlacedLast) != 0) {
						GetData(end).placement = PlacedLast;
						if (groupPlacement == PlacedLast) {
							GetData(begin).placement = PlacedLast;
						}
					}
				}
				for (REE nodes = mainGraph.IS(); nodes.O; nodes.G()) {
					KSE node = nodes.RE;
					if (node == root) {
						continue;
					}
					// Nodes that IsIndependentNode accepts also count as grouped; root is
					// excluded.
					groupedNodes.U(node, groupedNodes.M(node) || IsIndependentNode(node, layoutData));
				}

				for (REE nodes = mainGraph.IS(); nodes.O; nodes.G()) {
					KSE node = nodes.RE;
					if (node == root) {
						continue;
					}
					MoveData data = GetData(node);
					bool grouped = groupedNodes.M(node);
					sbyte placement = data.placement;
					// A first node gets a constraint edge to every other node except the
					// following: other first nodes (unless this node is grouped and the other is
					// not), begin markers of a group containing it, and hidden nodes. The node
					// itself always falls into the first case. root gets an edge as well.
					if (placement == PlacedFirst) {
						for (REE others = mainGraph.IS(); others.O; others.G()) {
							KSE other = others.RE;
							MoveData otherData = GetData(other);
							if (otherData.placement == PlacedFirst && (!grouped || groupedNodes.M(other))) {
								continue;
							}
							if (IsWithinBeginMarkerGroup(hierarchy, layoutData, node, other) || IsHidden(otherData)) {
								continue;
							}
							ABE edge = node.OE(other);
							if (edge == null) {
								edge = mainGraph.ZE(node, other);
							}
							constraintEdges.U(edge, true);
						}
					} else if (placement == PlacedLast) {
						// Mirror case: every eligible node gets an edge into each last node.
						for (REE others = mainGraph.IS(); others.O; others.G()) {
							KSE other = others.RE;
							MoveData otherData = GetData(other);
							if (otherData.placement == PlacedLast && (!grouped || groupedNodes.M(other))) {
								continue;
							}
							if (IsWithinEndMarkerGroup(hierarchy, layoutData, node, other) || IsHidden(otherData)) {
								continue;
							}
							ABE edge = node.GE(other);
							if (edge == null) {
								edge = mainGraph.ZE(other, node);
							}
							constraintEdges.U(edge, true);
						}
					}
					HVE markerData = layoutData.T(data.node);
					if (markerData == null) {
						continue;
					}
					KSE markerGroup = markerData.O;
					// A begin marker's node precedes each child of its group, or that child's
					// begin node when RS(child) holds; marker children are skipped.
					if (markerData.SE == GRE.D) {
						// the begin node precedes all children of its group
						for (REE children = hierarchy.NC(markerGroup).OS(); children.O; children.G()) {
							KSE child = children.RE;
							KSE target;
							if (hierarchy.RS(child)) {
								target = (KSE)groupBegins.M(child);
							} else {
								HVE childData = layoutData.T(child);
								if (childData != null && (GRE.D == childData.SE || GRE.J == childData.SE)) {
									continue;
								}
								target = GetMapped(child);
							}
							if (node == target || target == null || node.OE(target) != null) {
								continue;
							}
							mainGraph.ZE(node, target);
						}
					} else if (markerData.SE == GRE.J) {
						// the end node follows all children of its group
						for (REE children = hierarchy.NC(markerGroup).OS(); children.O; children.G()) {
							KSE child = children.RE;
							KSE source;
							if (hierarchy.RS(child)) {
								source = (KSE)groupEnds.M(child);
							} else {
								HVE childData = layoutData.T(child);
								if (childData != null && (GRE.D == childData.SE || GRE.J == childData.SE)) {
									continue;
								}
								source = GetMapped(child);
							}
							if (node == source || source == null || node.GE(source) != null) {
								continue;
							}
							mainGraph.ZE(source, node);
						}
					}
				}
				mainGraph.EC(groupedNodes);

				// Builds a chain of maxLayer helper nodes and ties each ranged node to it.
				// Example: with maxLayer 3 the chain is L0, L1, L2. Range [1,1] adds L0 to n and n
				// to L1, while range [0,3] adds no edge.
				if (maxLayer > 0) {
					KSE[] layerNodes = new KSE[maxLayer];
					for (int i = 0; i < layerNodes.Length; i++) {
						layerNodes[i] = CreateMapped(null);
						if (i > 0) {
							mainGraph.ZE(layerNodes[i - 1], layerNodes[i]);
						}
					}
					for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
						KSE node = nodes.RE;
						HVE nodeData = layoutData.T(node);
						if (nodeData == null) {
							continue;
						}
						KIE layerConstraint = nodeData.V;
						if (layerConstraint == null) {
							continue;
						}
						int minRangeLayer;
						int maxRangeLayer;
						if (layers == null) {
							minRangeLayer = maxRangeLayer = layerConstraint.RE;
						} else {
							KIE.RIE range = layerConstraint.TE(layers.R(nodeData.M).V);
							if (range == null) {
								continue;
							}
							minRangeLayer = range.S();
							maxRangeLayer = range.P();
						}
						if (minRangeLayer < 0) {
							continue;
						}
						if (minRangeLayer > 0) {
							mainGraph.ZE(layerNodes[minRangeLayer - 1], GetMapped(node));
						}
						if (maxRangeLayer < layerNodes.Length) {
							mainGraph.ZE(GetMapped(node), layerNodes[maxRangeLayer]);
						}
					}
				}

				// Constraint edges cost 1 and all other edges cost the edge count taken before
				// NRE.L. If the graph still fails ISE.S, Install throws.
				int edgeCount = mainGraph.ES;
				NRE.L(mainGraph, (OBE)new RRS(this, edgeCount));
				order = new int[mainGraph.BS];
				if (!ISE.S(mainGraph, order)) {
					throw new ArgumentException("Cyclic sequence constraints!");
				}
				// Q uses index to read rows of reachable.
				for (REE nodes = mainGraph.IS(); nodes.O; nodes.G()) {
					GetData(nodes.RE).index = nodes.RE.U;
				}
				// Every edge gets length 1, and an entry of reachable is true wherever the
				// distance from GSE.V is finite.
				double[] edgeLengths = new double[mainGraph.SS];
				double[][] distances = (double[][])MAC.S(typeof(double), mainGraph.BS, mainGraph.BS);
				JVC.P(edgeLengths, 1d);
				GSE.V(mainGraph, true, edgeLengths, distances);
				reachable = (bool[][])MAC.S(typeof(bool), distances.Length, distances.Length);
				for (int i = 0; i < reachable.Length; i++) {
					for (int j = 0; j < reachable[i].Length; j++) {
						reachable[i][j] = !double.IsInfinity(distances[i][j]);
					}
				}
			}

			private bool IsIndependentNode(KSE node, GVE nodeInfos) {
				MoveData data = GetData(node);
				// True only for a node with an original whose layout data has no O and state
				// GRE.S.
				if (data.node == null) {
					return false;
				}
				HVE nodeData = nodeInfos.T(data.node);
				if (nodeData == null || nodeData.O != null) {
					return false;
				}
				return nodeData.SE == GRE.S;
			}

			private bool Intersects(KIE.RIE range1, KIE.RIE range2) {
				// Closed ranges overlap when each starts no later than the other ends; [1,3] and
				// [3,4] overlap.
				return range1.P() >= range2.S() && range1.S() <= range2.P();
			}

			internal void Release() {
				reachable = null;
			}

			internal MoveData GetData(KSE node) {
				return (MoveData)dataMap.Q(node);
			}

			internal KSE GetMapped(KSE node) {
				return (KSE)nodeMapping.M(node);
			}

			/// <summary>
			/// Each call adds a new constraint node with default data and maps the key to it.
			/// </summary>
			internal KSE CreateMapped(KSE node) {
				KSE mapped = mainGraph.IE();
				nodeMapping.D(node, mapped);
				dataMap.H(mapped, new MoveData());
				return mapped;
			}

			/// <summary>
			/// True when other stands for a begin marker and hierarchy.LC holds for node's original
			/// and that marker's owner.
			/// </summary>
			private bool IsWithinBeginMarkerGroup(VKE hierarchy, GVE nodeInfos, KSE node, KSE other) {
				KSE original = GetData(node).node;
				KSE otherOriginal = GetData(other).node;
				if (original == null || otherOriginal == null) {
					return false;
				}
				HVE nodeData = nodeInfos.T(otherOriginal);
				if (nodeData == null || nodeData.SE != GRE.D) {
					return false;
				}
				return hierarchy.LC(original, nodeData.O);
			}

			private bool IsWithinEndMarkerGroup(VKE hierarchy, GVE nodeInfos, KSE node, KSE other) {
				KSE original = GetData(node).node;
				KSE otherOriginal = GetData(other).node;
				if (original == null || otherOriginal == null) {
					return false;
				}
				HVE nodeData = nodeInfos.T(otherOriginal);
				if (nodeData == null || nodeData.SE != GRE.J) {
					return false;
				}
				return hierarchy.LC(original, nodeData.O);
			}

			/// <summary>
			/// Gives unplaced mapped nodes the inherited placement. It recurses only into RS nodes
			/// that end up placed, passing their own placement down; unmapped nodes stop the
			/// descent.
			/// </summary>
			private void PropagatePlacement(VKE hierarchy, VSE nodes, sbyte placement) {
				for (REE cursor = nodes.OS(); cursor.O; cursor.G()) {
					KSE mapped = GetMapped(cursor.RE);
					if (mapped != null && GetData(mapped).placement == 0) {
						GetData(mapped).placement = placement;
					}
					sbyte childPlacement = mapped != null ? GetData(mapped).placement : (sbyte)0;
					if (childPlacement == 0) {
						continue;
					}
					if (!hierarchy.RS(cursor.RE)) {
						continue;
					}
					PropagatePlacement(hierarchy, hierarchy.NC(cursor.RE), childPlacement);
				}
			}

			/// <summary>
			/// ORs the placements of all mapped descendants and caches the result per group, so
			/// later calls reuse the first value.
			/// </summary>
			private int GetDescendantPlacements(KSE group, IVC cache, VKE hierarchy) {
				object cached = cache.M(group);
				if (cached == null) {
					int placements = 0;
					for (REE descendants = hierarchy.SC(group).OS(); descendants.O; descendants.G()) {
						KSE mapped = GetMapped(descendants.RE);
						if (mapped != null) {
							placements |= GetData(mapped).placement;
						}
					}
					cached = placements;
					cache.D(group, cached);
				}
				return MAC.P((IConvertible)cached);
			}

			/// <summary>
			/// Returns 0 when descendants include both first and last, or any plain (default-state)
			/// node is unplaced, or no plain node exists. Otherwise it returns first when no
			/// descendant is last, else last.
			/// </summary>
			private int GetGroupPlacement(KSE group, VKE hierarchy, GVE nodeInfos) {
				int plainCount = 0;
				bool noneLast = true;
				bool noneFirst = true;
				for (REE descendants = hierarchy.SC(group).OS(); descendants.O; descendants.G()) {
					KSE node = descendants.RE;
					KSE mapped = GetMapped(node);
					if (mapped == null) {
						continue;
					}
					int placement = GetData(mapped).placement;
					if (placement == PlacedLast) {
						noneLast = false;
					} else if (placement == PlacedFirst) {
						noneFirst = false;
					}
					if (!noneLast && !noneFirst) {
						return 0;
					}
					HVE nodeData = nodeInfos.T(node);
					if (nodeData == null || nodeData.SE != default(GRE)) {
						continue;
					}
					plainCount++;
					if (placement == 0) {
						return 0;
					}
				}
				if (plainCount == 0) {
					return 0;
				}
				return noneLast ? PlacedFirst : PlacedLast;
			}

			private sealed class RRS : PO {
				private readonly int defaultCost;
				private readonly KRS owner;

				public RRS(KRS owner, int defaultCost) {
					this.owner = owner;
					this.defaultCost = defaultCost;
				}

				/// <summary>
				/// Constraint edges cost 1; every other edge costs defaultCost.
				/// </summary>
				public override int J(object edge) {
					if (owner.constraintEdges.M(edge)) {
						return 1;
					}
					return defaultCost;
				}
			}
		}

		/// <summary>
		/// Stores the sequence information of a node of the constraint graph.
		/// </summary>
		private sealed class MoveData {
			internal KSE node;
			internal sbyte placement;
			/// <summary>
			/// Stays -1 until Install numbers the nodes; Q treats -1 as having no reachability row.
			/// </summary>
			internal int index;

			internal MoveData() {
				node = null;
				placement = 0;
				index = -1;
			}

			internal bool IsPlacedFirst() {
				return KRS.PlacedFirst == placement;
			}

			internal bool IsPlacedLast() {
				return KRS.PlacedLast == placement;
			}
		}
	}
}
