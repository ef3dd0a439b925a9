/*
 * Assigns graph nodes to layers while honouring per-node constraints and partition grid rows, by
 * building a separate constraint graph whose nodes stand for existing layers, single nodes, merged
 * same-layer groups and partition borders. AZ drives the whole run. SetupConstraints builds the
 * border chain and constraint edges. LayerConstraintGraph computes a preliminary layering.
 * AddEdgeConstraints adds helper nodes for the original edges. AssignLayers then solves each
 * component with edge weights and minimum lengths, SeparateSameLayerNodes may trigger a second
 * pass, and CompactComponents shifts components. The helpers share state through fields that AZ
 * sets during a call, so they must run in AZ's order; without constraints or edge weights AZ hands
 * the graph to a core layerer instead.
 */
namespace A {
	using System;
	using System.Collections;
	
	/// <summary>
	/// A layerer that respects first/last, same layer and order constraints as well as
	/// partition grid rows. It builds a graph of constraint nodes, layers it and
	/// delegates to a core layerer when no constraints are present.
	/// </summary>
	public class NRE:RNE {
		/// <summary>
		/// Name of a data provider that can supply edge weights
		/// </summary>
		public static readonly System.String XS = "y.layout.hierarchic.incremental.ConstraintIncrementalLayerer.EDGE_WEIGHTS_DPKEY";
		
		/// <summary>
		/// Key of the data provider that maps edges of the constraint graph to the original edges.
		/// </summary>
		private static readonly string OrigEdgesDpKey = "y.layout.hierarchic.incremental.ConstraintIncrementalLayerer.ORIG_EDGES";
		
		/// <summary>
		/// Nodes contained in this map keep their layers. AZ leaves them out of the incremental
		/// set, hides them while layering, and AssignLayers never writes a layer for them.
		/// </summary>
		internal virtual IEE CU() {
			return fixedNodes;
		}
		
		/// <summary>
		/// A null map means that no node is fixed.
		/// </summary>
		internal virtual void NU(IEE nodes) {
			fixedNodes = nodes;
		}
		
		/// <summary>
		/// Specifies whether the second layering pass that separates nodes which are
		/// connected by an edge but placed in the same layer is skipped.
		/// Default is false.
		/// </summary>
		public virtual bool LQ {
			get {
				// HasSameLayerEdges returns false at once when this is true, so AZ runs
				// AssignLayers only once.
				return keepSameLayerEdges;
			}
			
			set {
				keepSameLayerEdges = value;
			}
			
		}
		
		private const int DefaultMinLength = 2;
		
		/// <summary>
		/// Top and bottom partition borders of the constraint graph. A same-layer merge in
		/// SetupConstraints can replace either with the node it was merged into, and
		/// LayerConstraintGraph pins them to layer -1 and to one past the last layer.
		/// </summary>
		private KSE sourceBorder;
		private KSE sinkBorder;
		/// <summary>
		/// One helper per edge constraint, filled by AddHelperNode. SeparateSameLayerNodes removes
		/// them all from the constraint graph.
		/// </summary>
		private VSE helperNodes;
		private IEE fixedNodes;
		/// <summary>
		/// Edges from a border to a node in the top row, from a node in the last row to a border,
		/// and the single source-to-sink edge of a one-row grid. CompactComponents deletes them,
		/// and SeparateSameLayerNodes never reuses them.
		/// </summary>
		private IES borderEdges;
		/// <summary>
		/// Entry i is the border above partition row i, so the array has one more entry than there
		/// are rows.
		/// </summary>
		private KSE[] partitionBorders;
		private readonly RNE coreLayerer;
		/// <summary>
		/// Map obtained from the CAE.S provider; it is keyed by node id, or by the node itself, and
		/// holds MBE lists of constraints.
		/// </summary>
		private OBE constraintMap;
		private VAC nodeIds; // id -> node
		private bool noConstraints;
		private FZE constraintGraph;
		private XBE edgeWeights;
		private XBE minLengths;
		private IEE nodeContent; // constraint node -> original nodes
		/// <summary>
		/// Preliminary layering of the constraint graph. AddEdgeConstraint reads it to decide which
		/// endpoint a helper treats as first.
		/// </summary>
		private IEE constraintLayering;
		private IEE representatives; // original node -> constraint node
		private OBE edgeWeightProvider;
		/// <summary>
		/// Sum of the order constraint weights plus 10 plus every edge weight. Because it exceeds
		/// any single edge weight, AddHelperNode uses it to make a helper's first edge dominate.
		/// </summary>
		private int weightSum;
		/// <summary>
		/// Original edges that have an incremental endpoint and endpoints in different constraint
		/// nodes. They are split by whether those constraint nodes shared a connected component
		/// before any temporary edges were added.
		/// </summary>
		private UBE interComponentEdges;
		private UBE intraComponentEdges;
		private IEE helperNodeEdges;
		private UBE edgeBuffer;
		private bool keepSameLayerEdges;
		
		/// <summary>
		/// The core layerer is used directly on the unconstrained path. It is also used for the
		/// constraint graph when CanLayerConstraintGraph accepts it.
		/// </summary>
		public NRE(RNE coreLayerer) {
			fixedNodes = null;
			this.coreLayerer = coreLayerer;
		}
		
		/// <summary>
		/// Assigns the nodes of the graph to layers.
		/// </summary>
		/// <param name="graph">The graph that is to be layered</param>
		/// <param name="layers">A data structure capturing the layers</param>
		/// <param name="layeringData">Additional layering data</param>
		public virtual void AZ(FZE graph, WVE layers, GVE layeringData) {
			// An empty layer structure means layering from scratch. In that case every non-fixed
			// node is marked incremental here.
			bool fromScratch = layers.V() == 0;
			OBE incrementalMarks;
			IES incrementalNodes = new IES(64);
			
			if (fromScratch) {
				IEE marks = TJC.L();
				REE nodeCursor = graph.IS();
				while (nodeCursor.O) {
					KSE node = nodeCursor.RE;
					if (fixedNodes != null && fixedNodes.M(node)) {
						marks.U(node, false);
					} else {
						incrementalNodes.M(node);
						marks.U(node, true);
					}
					nodeCursor.G();
				}
				incrementalMarks = marks;
			} else {
				// When the graph has existing layers, the marks must come from the DVE.QC
				// provider. Without that provider AZ returns and leaves the layers unchanged.
				incrementalMarks = graph.RE(DVE.QC);
				if (incrementalMarks == null) {
					return;
				}
				REE nodeCursor = graph.IS();
				while (nodeCursor.O) {
					KSE node = nodeCursor.RE;
					if (incrementalMarks.M(node)) {
						incrementalNodes.M(node);
					}
					nodeCursor.G();
				}
			}
			
			OBE constraintProvider = graph.RE(CAE.S);
			if (constraintProvider != null) {
				constraintMap = (OBE)constraintProvider.Q(graph);
			} else {
				constraintMap = null;
			}
			
			// HasConstraints reads constraintMap, so the map must be assigned before this call.
			noConstraints = !HasConstraints(graph);
			constraintGraph = new VZE();
			edgeWeightProvider = graph.RE(XS);
			representatives = TJC.L();
			nodeContent = constraintGraph.XS();
			weightSum = 0;
			edgeWeights = constraintGraph.BC();
			minLengths = constraintGraph.BC();
			// Each existing layer becomes one chained constraint node that holds its nodes. The
			// chain edge into layer i has minimum length 2 and a weight equal to the sum of FE
			// over layer i. For example, with layers [a,b] and [c] there is one edge L0->L1 with
			// length 2 and weight c.FE.
			KSE[] layerNodes = new KSE[layers.V()];
			for (int i = 0; i < layerNodes.Length; i++) {
				KSE layerNode = constraintGraph.IE();
				layerNodes[i] = layerNode;
				int weight = 0;
				QEE cell = layers.R(i).Q.LE;
				while (cell != null) {
					KSE node = (KSE)cell.K;
					weight += node.FE;
					representatives.H(node, layerNode);
					cell = cell.T();
				}
				nodeContent.H(layerNode, new VSE(layers.R(i).Q));
				if (i > 0) {
					ABE layerEdge = constraintGraph.ZE(layerNodes[i - 1], layerNode);
					minLengths.G(layerEdge, 2);
					edgeWeights.G(layerEdge, weight);
				}
			}
			
			// Maps each id to its node, falling back to the node itself when no id is given.
			// Constraints name their partner by id and are resolved through this map.
			OBE idProvider = graph.RE(ADE.S);
			nodeIds = new VAC();
			if (idProvider == null) {
				REE nodeCursor = graph.IS();
				while (nodeCursor.O) {
					KSE node = nodeCursor.RE;
					nodeIds.D(node, node);
					nodeCursor.G();
				}
			} else {
				REE nodeCursor = graph.IS();
				while (nodeCursor.O) {
					KSE node = nodeCursor.RE;
					object id = idProvider.Q(node) != null ? idProvider.Q(node) : node;
					nodeIds.D(id, node);
					nodeCursor.G();
				}
			}
			
			edgeBuffer = new UBE();
			// Border nodes, representatives and constraint edges are built only when constraints
			// or edge weights exist. The fast path below needs none of them.
			if (!noConstraints || edgeWeightProvider != null) {
				SetupConstraints(graph);
			}
			
			// Fixed nodes are hidden after SetupConstraints has already given them
			// representatives. Every return path after this point calls hider.Q() to restore them.
			KDC hider = new KDC(graph);
			if (fixedNodes != null) {
				REE nodeCursor = graph.IS();
				while (nodeCursor.O) {
					KSE node = nodeCursor.RE;
					if (fixedNodes.M(node)) {
						hider.J(node);
					}
					nodeCursor.G();
				}
			}
			
			// Fast path. When get_G() is true for the incremental set, or when layering from
			// scratch, the wrapped core layerer runs; otherwise MIE layers the graph.
			if (noConstraints && edgeWeightProvider == null) {
				if (incrementalNodes.get_G() || fromScratch) {
					RunCoreLayerer(graph, layers, layeringData);
				} else {
					MIE layerer = new MIE();
					layerer.AZ(graph, layers, layeringData);
				}
				hider.Q();
				return;
			}
			
			// The order of these calls matters. LayerConstraintGraph fills constraintLayering and
			// the edge lists that AddEdgeConstraints reads, and helperNodeEdges must exist before
			// AddHelperNode writes to it.
			LayerConstraintGraph((zaldaNia.jalsaTro.Algorithms.Graph)graph, incrementalMarks);
			helperNodeEdges = TJC.L();
			AddEdgeConstraints(graph);
			IEE layering = TJC.L();
			AssignLayers(graph, layering, fixedNodes);
			// The second pass turns helpers into direct edges that separate endpoints which ended
			// up in one layer, then recomputes the layers.
			if (HasSameLayerEdges(graph, layering, fixedNodes)) {
				SeparateSameLayerNodes(layering, edgeBuffer);
				AssignLayers(graph, layering, fixedNodes);
			}
			CompactComponents(graph, layering);
			
			// insert empty layers where the existing layers moved apart
			int layerIndex = 0;
			for (int i = 0; i < layerNodes.Length; i++) {
				// Each old layer is located through the new layer of its first node, and empty
				// layers are inserted until the old layer reaches that index. For example, if old
				// layer 1 now lies at 3, empty layers are inserted at 1 and 2.
				KSE firstNode = ((VSE)nodeContent.Q(layerNodes[i])).GS();
				int targetLayer = layering.J(firstNode);
				while (targetLayer > layerIndex) {
					layers.K(ORE.S, layerIndex);
					layerIndex++;
				}
				layerIndex++;
			}
			
			// Incremental nodes are placed at their computed index, with empty layers appended at
			// the end when the index exceeds the current count.
			HG nodeIterator = incrementalNodes.HE();
			while (nodeIterator.I) {
				KSE node = (KSE)nodeIterator.Z();
				int index = layering.J(node);
				while (index >= layers.V()) {
					layers.K(ORE.S, layers.V());
				}
				layers.R(index).I(node);
			}
			hider.Q();
			nodeIds.U();
		}
		
		/// <summary>
		/// Splits the constraint graph into components once the partition structure is removed.
		/// Each component that lies within a single partition row is then moved up so that its
		/// topmost layer equals the first layer used by that row. This permanently changes
		/// constraintGraph, which is why it runs after the last AssignLayers.
		/// </summary>
		private void CompactComponents(FZE graph, IEE layering) {
			OBE cellProvider = graph.RE(VCE.P);
			if (borderEdges == null || partitionBorders == null || partitionBorders.Length < 2) {
				return;
			}
			
			HG edgeIterator = borderEdges.HE();
			while (edgeIterator.I) {
				ABE edge = (ABE)edgeIterator.Z();
				if (constraintGraph.PS(edge)) {
					constraintGraph.ME(edge);
				}
			}
			// Inner borders are removed, while the source and sink borders stay in the graph.
			for (int i = 1; i < partitionBorders.Length - 1; i++) {
				constraintGraph.QE(partitionBorders[i]);
			}
			
			VSE[] components = PEE.S((zaldaNia.jalsaTro.Algorithms.Graph)constraintGraph);
			VSE[] componentNodes = new VSE[components.Length];
			for (int i = 0; i < components.Length; i++) {
				VSE component = components[i];
				componentNodes[i] = new VSE();
				REE nodeCursor = component.OS();
				while (nodeCursor.O) {
					KSE node = nodeCursor.RE;
					VSE content = (VSE)nodeContent.Q(node);
					if (content != null) {
						componentNodes[i].D((DES)content);
					}
					nodeCursor.G();
				}
			}
			
			// partitionStart[p] is the smallest layer of any node whose cell reports row p through
			// R.M. Rows that no node uses stay at int.MaxValue and are skipped later.
			int[] partitionStart = new int[partitionBorders.Length - 1];
			for (int i = 0; i < partitionStart.Length; i++) {
				partitionStart[i] = int.MaxValue;
			}
			
			int maxLayer = 0;
			REE graphNodes = graph.IS();
			while (graphNodes.O) {
				KSE node = graphNodes.RE;
				int layer = layering.J(node);
				maxLayer = Math.Max(maxLayer, layer);
				RCE cellId = cellProvider != null ? (RCE)cellProvider.Q(node) : null;
				if (cellId != null && cellId.R != null && cellId.R.M >= 0) {
					partitionStart[cellId.R.M] = Math.Min(partitionStart[cellId.R.M], layer);
				}
				graphNodes.G();
			}
			
			partitionStart[0] = 0;
			// Each layer is assigned to the last used row that starts at or above it. For example,
			// with starts [0, 4, MaxValue, 7] and maxLayer 9, layers 0-3 map to row 0, layers 4-6
			// to row 1, and layers 7-9 to row 3.
			int[] layerPartition = new int[maxLayer + 1];
			int lastLayer = -1;
			int currentPartition = 0;
			for (int partition = 0; partition < partitionStart.Length; partition++) {
				int start = partitionStart[partition];
				if (start == int.MaxValue) {
					continue;
				}
				for (int layer = lastLayer + 1; layer < start; layer++) {
					layerPartition[layer] = currentPartition;
				}
				currentPartition = partition;
				lastLayer = start - 1;
			}
			for (int layer = lastLayer + 1; layer < layerPartition.Length; layer++) {
				layerPartition[layer] = currentPartition;
			}
			
			// move components that lie within one partition up to the start of that partition
			for (int i = 0; i < componentNodes.Length; i++) {
				VSE nodes = componentNodes[i];
				if (nodes.Count == 0) {
					continue;
				}
				REE nodeCursor = nodes.OS();
				// Scans the whole component, giving up as soon as a node lies in another row, and
				// tracks the component's smallest layer.
				int minLayer = layering.J(nodeCursor.RE);
				int partition = layerPartition[minLayer];
				bool samePartition = true;
				while (nodeCursor.O) {
					int layer = layering.J(nodeCursor.RE);
					if (layerPartition[layer] != partition) {
						samePartition = false;
						break;
					}
					minLayer = Math.Min(minLayer, layer);
					nodeCursor.G();
				}
				if (!samePartition) {
					continue;
				}
				// For example, a component on layers 6-8 in a row that starts at 4 gets a shift of
				// 2 and moves to layers 4-6.
				int shift = minLayer - partitionStart[partition];
				if (shift <= 0) {
					continue;
				}
				REE shiftCursor = nodes.OS();
				while (shiftCursor.O) {
					KSE node = shiftCursor.RE;
					layering.G(node, layering.J(node) - shift);
					shiftCursor.G();
				}
			}
		}
		
		/// <summary>
		/// Returns true when any edge whose endpoints are both non-fixed has both endpoints in one
		/// layer.
		/// </summary>
		private bool HasSameLayerEdges(FZE graph, IEE layering, IEE fixedNodeMap) {
			if (keepSameLayerEdges) {
				return false;
			}
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O) {
				ABE edge = edgeCursor.PE;
				if (fixedNodeMap == null || (!fixedNodeMap.M(edge.O) && !fixedNodeMap.M(edge.G))) {
					if (layering.J(edge.O) == layering.J(edge.G)) {
						return true;
					}
				}
				edgeCursor.G();
			}
			return false;
		}
		
		/// <summary>
		/// Removes every helper node and replaces it with a direct edge between its two targets,
		/// oriented and sized by the layering from the first pass. Same-layer pairs are ordered
		/// afterwards using a topological order of the resulting graph.
		/// </summary>
		private void SeparateSameLayerNodes(IEE layering, UBE edges) {
			VSE sameLayerHelpers = new VSE();
			VAC firstTargets = new VAC();
			VAC secondTargets = new VAC();
			
			// The targets are recorded before any helper is removed, because removing a helper
			// also drops its edges.
			REE helperCursor = helperNodes.OS();
			while (helperCursor.O) {
				KSE helper = helperCursor.RE;
				REE targets = helper.HE();
				KSE first = targets.RE;
				targets.G();
				KSE second = targets.RE;
				firstTargets.D(helper, first);
				secondTargets.D(helper, second);
				helperCursor.G();
			}
			
			REE removeCursor = helperNodes.OS();
			while (removeCursor.O) {
				KSE helper = removeCursor.RE;
				constraintGraph.QE(helper);
				removeCursor.G();
			}
			
			IAC borderEdgeSet = new IAC((DES)borderEdges);
			REE nodeCursor = helperNodes.OS();
			while (nodeCursor.O) {
				KSE helper = nodeCursor.RE;
				KSE first = (KSE)firstTargets.M(helper);
				KSE second = (KSE)secondTargets.M(helper);
				int firstLayer = layering.J(((VSE)nodeContent.Q(first)).GS());
				int secondLayer = layering.J(((VSE)nodeContent.Q(second)).GS());
				// When the two targets lie in different layers, an edge runs from the upper to the
				// lower target with minimum length twice the layer distance, so layers 2 and 5
				// give length 6. An existing non-border edge is reused, with its length and weight
				// raised to at least these values. A border edge is not reused because
				// CompactComponents deletes every edge in borderEdges.
				if ((object)first != (object)second) {
					if (firstLayer == secondLayer) {
						sameLayerHelpers.M((object)helper);
					} else if (firstLayer < secondLayer) {
						ABE edge = first.OE(second);
						if (edge == null || borderEdgeSet.Contains(edge)) {
							edge = constraintGraph.ZE(first, second);
							minLengths.G(edge, 2 * (secondLayer - firstLayer));
							edgeWeights.G(edge, 1);
						} else {
							minLengths.G(edge, Math.Max(minLengths.J(edge), 2 * (secondLayer - firstLayer)));
							edgeWeights.G(edge, Math.Max(edgeWeights.J(edge), 1));
						}
					} else {
						ABE edge = first.GE(second);
						if (edge == null || borderEdgeSet.Contains(edge)) {
							edge = constraintGraph.ZE(second, first);
							minLengths.G(edge, 2 * (firstLayer - secondLayer));
							edgeWeights.G(edge, 1);
						} else {
							minLengths.G(edge, Math.Max(minLengths.J(edge), 2 * (firstLayer - secondLayer)));
							edgeWeights.G(edge, Math.Max(edgeWeights.J(edge), 1));
						}
					}
				}
				nodeCursor.G();
			}
			
			// Ranks come from ISE after the direct edges above have been added. Each same-layer
			// pair then gets an edge from the lower-ranked node to the higher-ranked one, with
			// minimum length 2; when the ranks are equal the edge runs from first to second.
			IEE order = constraintGraph.XS();
			ISE.R(ISE.S((zaldaNia.jalsaTro.Algorithms.Graph)constraintGraph), order);
			REE sameLayerCursor = sameLayerHelpers.OS();
			while (sameLayerCursor.O) {
				KSE helper = sameLayerCursor.RE;
				KSE first = (KSE)firstTargets.M(helper);
				int firstRank = order.J(first);
				KSE second = (KSE)secondTargets.M(helper);
				int secondRank = order.J(second);
				if (firstRank > secondRank) {
					ABE edge = first.GE(second);
					if (edge == null || borderEdgeSet.Contains(edge)) {
						edge = constraintGraph.ZE(second, first);
						minLengths.G(edge, 2);
						edgeWeights.G(edge, 1);
					} else {
						minLengths.G(edge, Math.Max(minLengths.J(edge), 2));
					}
				} else {
					ABE edge = first.OE(second);
					if (edge == null || borderEdgeSet.Contains(edge)) {
						edge = constraintGraph.ZE(first, second);
						minLengths.G(edge, 2);
						edgeWeights.G(edge, 1);
					} else {
						minLengths.G(edge, Math.Max(minLengths.J(edge), 2));
					}
				}
				sameLayerCursor.G();
			}
			constraintGraph.EC(order);
		}
		
		/// <summary>
		/// Graphs whose SS is below 1000 go to P. For larger graphs, VBE.S marks edges under the
		/// given weights, and the marked edges are removed from the graph.
		/// </summary>
		internal static void L(zaldaNia.jalsaTro.Algorithms.Graph graph, OBE weights) {
			if (graph.SS < 1000) {
				NRE.P(graph, weights);
				return;
			}
			if (CEE.S(graph)) {
				return;
			}
			XBE feedbackEdges = graph.BC();
			VBE.S(graph, feedbackEdges, (OBE)new NRE.WeightProvider(weights));
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O) {
				ABE edge = edgeCursor.PE;
				if (feedbackEdges.M(edge)) {
					graph.ME(edge);
				}
				edgeCursor.G();
			}
			graph.SC(feedbackEdges);
		}
		
		/// <summary>
		/// Removes edges from the graph using the weights, which default to 1 for every edge.
		/// </summary>
		internal static void P(zaldaNia.jalsaTro.Algorithms.Graph graph, OBE weights) {
			if (CEE.S(graph)) {
				return;
			}
			if (weights == null) {
				weights = TDC.L((object)1);
			}
			
			// Remaining weights are a working copy. Each cycle returned by VBE.L uses up part of
			// them, so later cycles see the reduced values.
			XBE remainingWeights = TJC.R();
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O) {
				ABE edge = edgeCursor.PE;
				remainingWeights.G(edge, weights.J(edge));
				edgeCursor.G();
			}
			
			UBE removedEdges = new UBE();
			UBE cycle;
			// A cycle of one edge is removed directly. Otherwise the smallest remaining weight is
			// subtracted from every edge in the cycle, and edges that reach 0 are removed. For
			// example, weights 3, 5 and 3 become 0, 2 and 0, so two edges go and the middle edge
			// keeps 2.
			while (!(cycle = VBE.L(graph, true)).G) {
				if (cycle.Count == 1) {
					ABE loopEdge = cycle.JS();
					removedEdges.M((object)loopEdge);
					graph.ME(loopEdge);
				} else {
					int minWeight = int.MaxValue;
					YBE cycleCursor = cycle.DS();
					while (cycleCursor.O) {
						int weight = remainingWeights.J(cycleCursor.PE);
						if (weight < minWeight) {
							minWeight = weight;
						}
						cycleCursor.G();
					}
					YBE reduceCursor = cycle.DS();
					while (reduceCursor.O) {
						ABE edge = reduceCursor.PE;
						int rest = remainingWeights.J(edge) - minWeight;
						remainingWeights.G(edge, rest);
						if (rest == 0) {
							removedEdges.M((object)edge);
							graph.ME(edge);
						}
						reduceCursor.G();
					}
				}
			}
			
			// reinsert the heaviest edges first as long as no cycle is created
			removedEdges.XE((System.Collections.IComparer)new NRE.SRE(weights));
			// An edge stays reinserted only while CEE.S(graph) holds afterwards; otherwise it is
			// removed again.
			YBE reinsertCursor = removedEdges.DS();
			while (reinsertCursor.O) {
				ABE edge = reinsertCursor.PE;
				graph.JE(edge);
				if (!CEE.S(graph)) {
					graph.ME(edge);
				}
				reinsertCursor.G();
			}
		}
		
		/// <summary>
		/// weightSum is completed before any helper is created, so every helper's first edge
		/// carries the same weight, which is larger than any single edge weight. Intra-component
		/// edges are then handled before inter-component edges.
		/// </summary>
		private void AddEdgeConstraints(FZE graph) {
			helperNodes = new VSE();
			weightSum += 10;
			YBE intraCursor = intraComponentEdges.DS();
			while (intraCursor.O) {
				ABE edge = intraCursor.PE;
				weightSum += EdgeWeight(edge);
				intraCursor.G();
			}
			YBE interCursor = interComponentEdges.DS();
			while (interCursor.O) {
				ABE edge = interCursor.PE;
				weightSum += EdgeWeight(edge);
				interCursor.G();
			}
			YBE intraConstraintCursor = intraComponentEdges.DS();
			while (intraConstraintCursor.O) {
				ABE edge = intraConstraintCursor.PE;
				AddEdgeConstraint(edge, graph);
				intraConstraintCursor.G();
			}
			YBE interConstraintCursor = interComponentEdges.DS();
			while (interConstraintCursor.O) {
				ABE edge = interConstraintCursor.PE;
				AddEdgeConstraint(edge, graph);
				interConstraintCursor.G();
			}
		}
		
		/// <summary>
		/// Turns one original edge into a constraint between the representatives of its endpoints.
		/// Nothing is added when both endpoints share a representative.
		/// </summary>
		private void AddEdgeConstraint(ABE edge, FZE graph) {
			KSE source = (KSE)representatives.Q(edge.O);
			KSE target = (KSE)representatives.Q(edge.G);
			if ((object)source == (object)target) {
				return;
			}
			XRS sourceRange = XRS.S(edge.O, graph);
			XRS targetRange = XRS.S(edge.G, graph);
			// The row ranges do not overlap, so the edge points from the node whose range starts
			// at or above the other's end. For example, rows 0-0 against 2-3 give source to
			// target. The edge has minimum length 2 and the edge's own weight.
			if (sourceRange.S() > targetRange.P() || targetRange.S() > sourceRange.P()) {
				// the partition ranges do not overlap
				ABE constraintEdge;
				if (sourceRange.S() <= targetRange.P()) {
					constraintEdge = constraintGraph.ZE(source, target);
				} else {
					constraintEdge = constraintGraph.ZE(target, source);
				}
				int weight = EdgeWeight(edge);
				edgeWeights.G(constraintEdge, weight);
				minLengths.G(constraintEdge, 2);
				return;
			}
			// Otherwise a helper is used, and the endpoint that is higher in the preliminary
			// layering becomes first. Equal layers produce a same-layer helper.
			int sourceLayer = constraintLayering.J(source);
			int targetLayer = constraintLayering.J(target);
			if (sourceLayer < targetLayer) {
				AddHelperNode(source, target, edge, false);
			} else if (sourceLayer == targetLayer) {
				AddHelperNode(source, target, edge, true);
			} else {
				AddHelperNode(target, source, edge, false);
			}
		}
		
		/// <summary>
		/// Negative provider weights are clamped to 0, and without a provider every edge weighs 1.
		/// </summary>
		private int EdgeWeight(ABE edge) {
			if (edgeWeightProvider != null) {
				return Math.Max(0, edgeWeightProvider.J(edge));
			}
			return 1;
		}
		
		/// <summary>
		/// Both edges leave the helper. The edge to first has weight weightSum and minimum length
		/// 0. The edge to second has the edge weight and length 2, or weightSum and 0 when
		/// sameLayer is true.
		/// </summary>
		private void AddHelperNode(KSE first, KSE second, ABE edge, bool sameLayer) {
			KSE helper = constraintGraph.IE();
			helperNodes.M((object)helper);
			helperNodeEdges.H(helper, edge);
			ABE firstEdge = constraintGraph.ZE(helper, first);
			edgeWeights.G(firstEdge, weightSum);
			minLengths.G(firstEdge, 0);
			ABE secondEdge = constraintGraph.ZE(helper, second);
			int weight = EdgeWeight(edge);
			edgeWeights.G(secondEdge, sameLayer ? weightSum : weight);
			minLengths.G(secondEdge, sameLayer ? 0 : 2);
		}
		
		/// <summary>
		/// Unwraps TAE and then KAE. Only VTE, CTE and KNE are accepted, and any other core layerer
		/// makes LayerConstraintGraph use a new CTE.
		/// </summary>
		private bool CanLayerConstraintGraph() {
			object layerer = coreLayerer;
			if (layerer is TAE) {
				layerer = ((TAE)layerer).BU;
			}
			if (layerer is KAE) {
				layerer = ((KAE)layerer).JY;
			}
			if (layerer is VTE || layerer is CTE) {
				return true;
			}
			return layerer is KNE;
		}
		
		/// <summary>
		/// Computes constraintLayering and fills the inter and intra edge lists. It first adds
		/// weight-1 temporary edges for original edges that have an incremental endpoint, then lets
		/// P remove edges against the heavier constraint edges, layers the result, and finally
		/// removes the temporary edges again.
		/// </summary>
		private void LayerConstraintGraph(zaldaNia.jalsaTro.Algorithms.Graph graph, OBE incrementalMarks) {
			constraintLayering = constraintGraph.XS();
			interComponentEdges = new UBE();
			intraComponentEdges = new UBE();
			UBE reversedEdges = new UBE();
			UBE temporaryEdges = new UBE();
			KDC hider = new KDC(constraintGraph);
			if (sourceBorder != null) {
				hider.J(sourceBorder.ME());
			}
			if (sinkBorder != null) {
				hider.J(sinkBorder.ME());
			}
			
			// Component ids are taken before any temporary edge exists, which is what the
			// inter/intra split below depends on.
			IEE componentIds = constraintGraph.XS();
			PEE.S((zaldaNia.jalsaTro.Algorithms.Graph)constraintGraph, componentIds);
			XBE weights = TJC.R();
			// Every existing constraint edge gets weight SS+1, which is heavier than any single
			// temporary edge with weight 1.
			int constraintWeight = graph.SS + 1;
			YBE constraintEdges = constraintGraph.ZS();
			while (constraintEdges.O) {
				ABE edge = constraintEdges.PE;
				weights.G(edge, constraintWeight);
				constraintEdges.G();
			}
			
			XBE originalEdges = TJC.R();
			constraintGraph.LC(OrigEdgesDpKey, originalEdges);
			YBE graphEdges = graph.ZS();
			while (graphEdges.O) {
				ABE edge = graphEdges.PE;
				if (incrementalMarks.M(edge.O) || incrementalMarks.M(edge.G)) {
					KSE source = (KSE)representatives.Q(edge.O);
					KSE target = (KSE)representatives.Q(edge.G);
					if ((object)source != (object)target) {
						int sourceComponent = componentIds.J(source);
						int targetComponent = componentIds.J(target);
						ABE temporaryEdge = constraintGraph.ZE(source, target);
						originalEdges.H(temporaryEdge, edge);
						weights.G(temporaryEdge, 1);
						temporaryEdges.M((object)temporaryEdge);
						if (sourceComponent == targetComponent) {
							intraComponentEdges.M((object)edge);
						} else {
							interComponentEdges.M((object)edge);
						}
					}
				}
				graphEdges.G();
			}
			
			NRE.P((zaldaNia.jalsaTro.Algorithms.Graph)constraintGraph, (OBE)weights);
			// Every component without sourceBorder as its first node gets an edge from
			// sourceBorder to that first node. These edges remain in the constraint graph
			// afterwards.
			VSE[] components = PEE.S((zaldaNia.jalsaTro.Algorithms.Graph)constraintGraph);
			for (int i = 0; i < components.Length; i++) {
				KSE firstNode = components[i].GS();
				if ((object)firstNode != (object)sourceBorder) {
					constraintGraph.ZE(sourceBorder, firstNode);
				}
			}
			
			RNE layerer;
			if (CanLayerConstraintGraph()) {
				layerer = coreLayerer;
			} else {
				layerer = new CTE();
			}
			MKS layering = new MKS(layerer);
			int maxLayer = layering.PZ(constraintGraph, constraintLayering, reversedEdges);
			graph.TC(OrigEdgesDpKey);
			
			// Edges that PZ reported as reversed are turned back, and the surviving temporary
			// edges are deleted, so only the constraint edges remain.
			YBE reversedCursor = reversedEdges.DS();
			while (reversedCursor.O) {
				ABE edge = reversedCursor.PE;
				constraintGraph.UE(edge);
				reversedCursor.G();
			}
			YBE temporaryCursor = temporaryEdges.DS();
			while (temporaryCursor.O) {
				ABE edge = temporaryCursor.PE;
				if (constraintGraph.PS(edge)) {
					constraintGraph.ME(edge);
				}
				temporaryCursor.G();
			}
			
			hider.Q();
			if (sourceBorder != null) {
				constraintLayering.G(sourceBorder, -1);
			}
			if (sinkBorder != null) {
				constraintLayering.G(sinkBorder, maxLayer + 1);
			}
			constraintGraph.EC(componentIds);
		}
		
		/// <summary>
		/// Each connected component is solved on its own while the others are hidden. OSE.S places
		/// the constraint nodes using edgeWeights and minLengths, and each non-fixed original node
		/// inherits the layer of its constraint node. KPE.RQ then turns these raw values into
		/// layering and returns the layer count.
		/// </summary>
		private int AssignLayers(FZE graph, IEE layering, IEE fixedNodeMap) {
			IEE constraintLayers = constraintGraph.XS();
			IEE nodeLayers = graph.XS();
			IEE componentIds = constraintGraph.XS();
			int componentCount = PEE.S((zaldaNia.jalsaTro.Algorithms.Graph)constraintGraph, componentIds);
			VDC componentHider = new VDC(constraintGraph, componentIds);
			for (int component = 0; component < componentCount; component++) {
				componentHider.Q((object)component);
				OSE.S((zaldaNia.jalsaTro.Algorithms.Graph)constraintGraph, constraintLayers, (OBE)edgeWeights, (OBE)minLengths);
				REE nodeCursor = constraintGraph.IS();
				while (nodeCursor.O) {
					KSE constraintNode = nodeCursor.RE;
					int layer = constraintLayers.J(constraintNode);
					VSE content = (VSE)nodeContent.Q(constraintNode);
					if (content != null) {
						REE contentCursor = content.OS();
						while (contentCursor.O) {
							KSE node = contentCursor.RE;
							if (fixedNodeMap == null || !fixedNodeMap.M(node)) {
								nodeLayers.G(node, layer);
							}
							contentCursor.G();
						}
					}
					nodeCursor.G();
				}
			}
			int layerCount = new KPE().RQ(graph, nodeLayers, layering);
			graph.EC(nodeLayers);
			constraintGraph.EC(constraintLayers);
			constraintGraph.EC(componentIds);
			componentHider.G();
			return layerCount;
		}
		
		/// <summary>
		/// Wraps the core layerer in TAE unless it already is one, and returns the resulting layer
		/// count.
		/// </summary>
		private int RunCoreLayerer(FZE graph, WVE layers, GVE layeringData) {
			if (coreLayerer is TAE) {
				coreLayerer.AZ(graph, layers, layeringData);
				return layers.V();
			}
			new TAE(coreLayerer).AZ(graph, layers, layeringData);
			return layers.V();
		}
		
		/// <summary>
		/// Throws when CEE.S(constraintGraph) is false.
		/// </summary>
		protected virtual void TQ() {
			if (!CEE.S(constraintGraph)) {
				throw new System.ArgumentException("Circular constraints detected");
			}
		}
		
		/// <summary>
		/// A partition grid counts as a constraint by itself. Otherwise any node with a constraint
		/// list in the map counts, using the same id-or-node key rule as SetupConstraints, and even
		/// an empty list counts.
		/// </summary>
		private bool HasConstraints(FZE graph) {
			if (VCE.CE(graph) != null) {
				return true;
			}
			if (constraintMap == null) {
				return false;
			}
			OBE idProvider = graph.RE(ADE.S);
			REE nodeCursor = graph.IS();
			while (nodeCursor.O) {
				KSE node = nodeCursor.RE;
				object key = idProvider != null && idProvider.Q(node) != null ? idProvider.Q(node) : node;
				MBE constraints = (MBE)constraintMap.Q(key);
				if (constraints != null) {
					return true;
				}
				nodeCursor.G();
			}
			return false;
		}
		
		/// <summary>
		/// Checks both directions through HSE.S; a direction counts when its result is non-null and
		/// its G flag is false.
		/// </summary>
		private bool HasPath(KSE first, KSE second) {
			UBE path = HSE.S((zaldaNia.jalsaTro.Algorithms.Graph)constraintGraph, first, second, true);
			if (path != null && !path.G) {
				return true;
			}
			path = HSE.S((zaldaNia.jalsaTro.Algorithms.Graph)constraintGraph, second, first, true);
			return path != null && !path.G;
		}
		
		/// <summary>
		/// Builds the border chain, links every node's representative between the borders of its
		/// row range, and collects the constraints. First and last constraints are applied
		/// immediately, order constraints after P has removed edges, and same-layer constraints
		/// last of all through merging.
		/// </summary>
		private void SetupConstraints(FZE graph) {
			OBE idProvider = graph.RE(ADE.S);
			sourceBorder = constraintGraph.IE();
			nodeContent.H(sourceBorder, new VSE());
			sinkBorder = constraintGraph.IE();
			nodeContent.H(sinkBorder, new VSE());
			borderEdges = new IES();
			VCE grid = VCE.CE(graph);
			partitionBorders = null;
			int partitionCount = 0;
			
			// With at most one row, a single zero-length, zero-weight edge from source to sink is
			// added and recorded as a border edge.
			if (grid == null || grid.U.Count <= 1) {
				partitionBorders = new KSE[2];
				partitionBorders[0] = sourceBorder;
				partitionBorders[1] = sinkBorder;
				ABE borderEdge = constraintGraph.ZE(partitionBorders[0], partitionBorders[1]);
				borderEdges.M(borderEdge);
				minLengths.G(borderEdge, 0);
				edgeWeights.G(borderEdge, 0);
				partitionCount = 1;
			} else {
				// With n rows there are n+1 borders. The first and last chain edges have length 1
				// and the inner ones length 2, so three rows give B0-1->B1-2->B2-1->B3, all with
				// weight 0 and none of them recorded in borderEdges.
				partitionCount = grid.U.Count;
				partitionBorders = new KSE[partitionCount + 1];
				partitionBorders[0] = sourceBorder;
				partitionBorders[partitionCount] = sinkBorder;
				for (int i = 1; i < partitionCount; i++) {
					partitionBorders[i] = constraintGraph.IE();
					ABE borderEdge = constraintGraph.ZE(partitionBorders[i - 1], partitionBorders[i]);
					if (i != 1) {
						minLengths.G(borderEdge, 2);
					} else {
						minLengths.G(borderEdge, 1);
					}
					edgeWeights.G(borderEdge, 0);
				}
				ABE lastBorderEdge = constraintGraph.ZE(partitionBorders[partitionCount - 1], partitionBorders[partitionCount]);
				minLengths.G(lastBorderEdge, 1);
				edgeWeights.G(lastBorderEdge, 0);
			}
			
			MBE sameLayerConstraints = new MBE();
			MBE orderConstraints = new MBE();
			REE nodeCursor = graph.IS();
			while (nodeCursor.O) {
				KSE node = nodeCursor.RE;
				KSE representative = GetRepresentative(node);
				XRS range = XRS.S(node, graph);
				
				int minLength;
				// The edge into a node has length 1 below an inner border and length 0 from the
				// source. The same holds for the edge out of the node toward the sink. Only the
				// length-0 edges are recorded in borderEdges.
				ABE toNode = constraintGraph.ZE(partitionBorders[range.S()], representative);
				if (range.S() != 0) {
					minLength = 1;
				} else {
					minLength = 0;
					borderEdges.M(toNode);
				}
				minLengths.G(toNode, minLength);
				edgeWeights.G(toNode, 0);
				ABE fromNode = constraintGraph.ZE(representative, partitionBorders[range.P() + 1]);
				if (range.P() != partitionBorders.Length - 2) {
					minLength = 1;
				} else {
					minLength = 0;
					borderEdges.M(fromNode);
				}
				minLengths.G(fromNode, minLength);
				edgeWeights.G(fromNode, 0);
				
				UKS firstConstraint = null;
				UKS lastConstraint = null;
				object key = idProvider != null && idProvider.Q(node) != null ? idProvider.Q(node) : node;
				if (constraintMap != null) {
					MBE constraints = (MBE)constraintMap.Q(key);
					if (constraints != null) {
						JU constraintCursor = constraints.JE();
						while (constraintCursor.O) {
							object item = constraintCursor.SE;
							if (item is UKS) {
								UKS constraint = (UKS)item;
								KSE other = (KSE)nodeIds.M(constraint.S());
								XRS otherRange = XRS.S(other, graph);
								// By the value of T(): case 2 is kept only for nodes whose range
								// starts at row 0, and case -2 only for nodes ending in the last
								// row, each time keeping the higher get_Q(). Cases 1 and -1 become
								// order entries when the partner's range starts at or above this
								// node's end, adding L() to weightSum. Case 0 needs overlapping
								// row ranges.
								switch (constraint.T()) {
								case 2:
									if (range.S() == 0 && (firstConstraint == null || firstConstraint.get_Q() < constraint.get_Q())) {
										firstConstraint = constraint;
									}
									break;
								case 1:
									if (otherRange.S() <= range.P()) {
										orderConstraints.M((object)new NRE.CRE(node, constraint));
										weightSum += constraint.L();
									}
									break;
								case 0:
									if (Math.Max(range.S(), otherRange.S()) <= Math.Min(range.P(), otherRange.P())) {
										sameLayerConstraints.M((object)new NRE.CRE(node, constraint));
									}
									break;
								case -1:
									if (otherRange.S() <= range.P()) {
										orderConstraints.M((object)new NRE.CRE(node, constraint));
										weightSum += constraint.L();
									}
									break;
								case -2:
									if (range.P() == partitionCount - 1 && (lastConstraint == null || lastConstraint.get_Q() < constraint.get_Q())) {
										lastConstraint = constraint;
									}
									break;
								}
							}
							constraintCursor.G();
						}
						
						VSE content = (VSE)nodeContent.Q(representative);
						KSE border = null;
						// When both are set, the higher get_Q() wins and a tie goes to the sink.
						// For example, priorities 3 and 5 select the sink.
						if (firstConstraint != null && lastConstraint != null) {
							border = firstConstraint.get_Q() <= lastConstraint.get_Q() ? sinkBorder : sourceBorder;
						} else if (firstConstraint != null) {
							border = sourceBorder;
						} else if (lastConstraint != null) {
							border = sinkBorder;
						}
						if (border != null) {
							// move the node into the first or the last border node
							VSE borderContent = (VSE)nodeContent.Q(border);
							// The node's group moves into the chosen border and the now empty
							// representative is removed together with its border edges.
							if (content != null) {
								REE contentCursor = content.OS();
								while (contentCursor.O) {
									KSE contentNode = contentCursor.RE;
									borderContent.M((object)contentNode);
									representatives.H(contentNode, border);
									contentCursor.G();
								}
							}
							constraintGraph.QE(representative);
						}
					}
				}
				nodeCursor.G();
			}
			
			// A -1 entry adds an edge from the node to its partner, and a 1 entry an edge from the
			// partner to the node. Each edge gets minimum length P() times 2 and weight L(). Their
			// priorities become P's weights, and every other edge gets maxPriority times (SS+1),
			// which exceeds any single priority.
			if (!orderConstraints.G) {
				XBE constraintWeights = TJC.R();
				int maxPriority = 1;
				JU orderCursor = orderConstraints.JE();
				while (orderCursor.O) {
					NRE.CRE entry = (NRE.CRE)orderCursor.SE;
					KSE nodeRepresentative = GetRepresentative(entry.gp);
					KSE other = (KSE)nodeIds.M(entry.gq.S());
					KSE otherRepresentative = GetRepresentative(other);
					ABE constraintEdge = null;
					if ((object)nodeRepresentative != (object)otherRepresentative && otherRepresentative != null) {
						if (entry.S() == -1) {
							constraintEdge = constraintGraph.ZE(nodeRepresentative, otherRepresentative);
						} else if (entry.S() == 1) {
							constraintEdge = constraintGraph.ZE(otherRepresentative, nodeRepresentative);
						}
						if (constraintEdge != null) {
							constraintWeights.G(constraintEdge, entry.P());
							maxPriority = Math.Max(maxPriority, entry.P());
							minLengths.G(constraintEdge, entry.gq.P() * 2);
							edgeWeights.G(constraintEdge, entry.gq.L());
						}
					}
					orderCursor.G();
				}
				maxPriority *= constraintGraph.SS + 1;
				YBE edgeCursor = constraintGraph.ZS();
				while (edgeCursor.O) {
					ABE edge = edgeCursor.PE;
					if (constraintWeights.J(edge) == 0) {
						constraintWeights.G(edge, maxPriority);
					}
					edgeCursor.G();
				}
				P((zaldaNia.jalsaTro.Algorithms.Graph)constraintGraph, (OBE)constraintWeights);
			}
			
			// Entries are handled in descending priority. The partner's representative is merged
			// into the node's unless they are the same, the partner has none, or a path already
			// links them in either direction.
			if (!sameLayerConstraints.G) {
				sameLayerConstraints.XE((System.Collections.IComparer)new NRE.ERE());
				JU sameLayerCursor = sameLayerConstraints.JE();
				while (sameLayerCursor.O) {
					NRE.CRE entry = (NRE.CRE)sameLayerCursor.SE;
					KSE target = GetRepresentative(entry.gp);
					KSE other = (KSE)nodeIds.M(entry.gq.S());
					KSE merged = GetRepresentative(other);
					if ((object)target != (object)merged && merged != null && !HasPath(target, merged)) {
						// merge both constraint nodes into one
						UBE outEdges = new UBE(merged.JE());
						YBE outCursor = outEdges.DS();
						while (outCursor.O) {
							ABE edge = outCursor.PE;
							constraintGraph.HE(edge, target, edge.G);
							outCursor.G();
						}
						UBE inEdges = new UBE(merged.DE());
						YBE inCursor = inEdges.DS();
						while (inCursor.O) {
							ABE edge = inCursor.PE;
							constraintGraph.HE(edge, edge.O, target);
							inCursor.G();
						}
						VSE mergedContent = (VSE)nodeContent.Q(merged);
						VSE targetContent = (VSE)nodeContent.Q(target);
						if (mergedContent != null) {
							REE contentCursor = mergedContent.OS();
							while (contentCursor.O) {
								KSE contentNode = contentCursor.RE;
								targetContent.M((object)contentNode);
								representatives.H(contentNode, target);
								contentCursor.G();
							}
						}
						// When a border node itself was merged, the border field now refers to the
						// node that absorbed it.
						if ((object)merged == (object)sinkBorder) {
							sinkBorder = target;
						}
						if ((object)merged == (object)sourceBorder) {
							sourceBorder = target;
						}
						constraintGraph.QE(merged);
					}
					sameLayerCursor.G();
				}
			}
		}
		
		/// <summary>
		/// Returns the existing representative or lazily creates one with a one-node content list.
		/// A null node yields null.
		/// </summary>
		private KSE GetRepresentative(KSE node) {
			if (node == null) {
				return null;
			}
			KSE representative = (KSE)representatives.Q(node);
			if (representative != null) {
				return representative;
			}
			representative = constraintGraph.IE();
			representatives.H(node, representative);
			VSE content = new VSE();
			content.M((object)node);
			nodeContent.H(representative, content);
			return representative;
		}
		
		/// <summary>
		/// Presents integer weights as doubles for VBE.S.
		/// </summary>
		private sealed class WeightProvider : PO {
			private readonly OBE weights;
			
			public WeightProvider(OBE weights) {
				this.weights = weights;
			}
			
			public override double D(object item) {
				return weights.J(item);
			}
		}
		
		// orders constraints by descending priority
		internal sealed class ERE: System.Collections.IComparer {
			public int Compare(System.Object o1, System.Object o2) {
				NRE.CRE first = (NRE.CRE)o1;
				NRE.CRE second = (NRE.CRE)o2;
				
				if (first.P() > second.P()) {
					return -1;
				}
				else if (first.P() < second.P()) {
					return 1;
				}
				
				return 0;
			}
		}
		
		// orders edges by descending weight
		internal sealed class SRE: System.Collections.IComparer {
			private OBE weights;
			
			internal SRE(OBE weights) {
				this.weights = weights;
			}
			
			public int Compare(System.Object o1, System.Object o2) {
				int first = weights.J(o1);
				int second = weights.J(o2);
				
				if (first > second) {
					return -1;
				}
				else if (first < second) {
					return 1;
				}
				
				return 0;
			}
		}
		
		/// <summary>
		/// Pairs a node with one of its constraints, so that the collected entries can be resolved
		/// and sorted after the node loop finishes.
		/// </summary>
		internal class CRE {
			internal KSE gp;
			internal UKS gq;
			
			internal CRE(KSE node, UKS constraint) {
				gp = node;
				gq = constraint;
			}
			
			internal virtual sbyte S() {
				return gq.T();
			}
			
			internal virtual int P() {
				return gq.get_Q();
			}
		}
	}
}
