/*
 * Assigns coordinates to the nodes of a layered graph. WR stacks the layers along y, either one
 * after another or, when fixedNodeHandling is on and some node passes PR(..., true), spread
 * between the layers that hold such nodes. MR sets x by mapping each node through nodeMap onto a
 * node of a new auxiliary graph and adding weighted edges with Scale-multiplied minimum lengths.
 * These edges encode layer order, spacing, lanes, groups, alignment and PR(..., false) nodes. MR
 * passes that graph to BAR.R and writes the positions it reads back through graph.US. HR, NR,
 * GetSpacing and the comparers read the layoutData and spacingProvider fields, which MR sets on
 * entry and clears on return.
 */
namespace A {
	using System;

	using System.Collections;

	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	/// <summary>
	/// Configuration lives in the fields below and is read by WR and MR. MR also keeps its data and
	/// spacing provider in instance fields until it returns, so two MR calls on one instance would
	/// share them.
	/// </summary>
	public class MKR : SOR {
		/// <summary>
		/// Looks at one edge from one of its ends. With reversed false the near node is edge.Q,
		/// near point and offset go through graph.YS/BS and FS/ZS, and far ones through PS/ES and
		/// DS/QS. With reversed true every pair swaps, so the port code can handle a same-layer
		/// edge attached at either end the same way.
		/// </summary>
		private class EdgeEnd {
			private OXR edge;

			private IQR nearConstraint;
			private IQR farConstraint;

			private JCR graph;
			private bool reversed;

			internal EdgeEnd(OXR edge, JCR graph, ETR data, bool reversed) {
				this.edge = edge;
				this.graph = graph;

				// The edge's F and Q constraints are swapped together with the nodes, so
				// NearConstraint always belongs to the same end as NearNode.
				YTR info = data.S(edge);

				nearConstraint = reversed ? info.Q : info.F;
				farConstraint = reversed ? info.F : info.Q;
				this.reversed = reversed;
			}

			public virtual VAR NearNode() {
				if (reversed) {
					return edge.P;
				} else {
					return edge.Q;
				}
			}

			public virtual VAR FarNode() {
				if (!reversed) {
					return edge.P;
				} else {
					return edge.Q;
				}
			}

			virtual internal IQR NearConstraint {
				get {
					return nearConstraint;
				}
			}

			virtual internal IQR FarConstraint {
				get {
					return farConstraint;
				}
			}

			virtual internal OXR Edge {
				get {
					return edge;
				}
			}

			/// <summary>
			/// Compares with Equals against the wrapped edge; DistributeEdgePorts uses it to find
			/// the end of the edge it is spreading around.
			/// </summary>
			public virtual bool Represents(OXR other) {
				return edge.Equals(other);
			}

			/// <summary>
			/// The setters write straight into the graph, so assigning a new IP moves the edge end
			/// at once; only the two constraints are cached in the object.
			/// </summary>
			virtual internal IP NearPoint {
				get {
					if (reversed) {
						return graph.PS(edge);
					} else {
						return graph.YS(edge);
					}
				}

				set {
					if (reversed) {
						graph.ES(edge, value);
					} else {
						graph.BS(edge, value);
					}
				}
			}

			virtual internal IP FarPoint {
				get {
					if (!reversed) {
						return graph.PS(edge);
					} else {
						return graph.YS(edge);
					}
				}

				set {
					if (!reversed) {
						graph.ES(edge, value);
					} else {
						graph.BS(edge, value);
					}
				}
			}

			virtual internal IP NearOffset {
				get {
					if (reversed) {
						return graph.DS(edge);
					} else {
						return graph.FS(edge);
					}
				}

				set {
					if (reversed) {
						graph.QS(edge, value);
					} else {
						graph.ZS(edge, value);
					}
				}
			}

			virtual internal IP FarOffset {
				get {
					if (!reversed) {
						return graph.DS(edge);
					} else {
						return graph.FS(edge);
					}
				}

				set {
					if (!reversed) {
						graph.QS(edge, value);
					} else {
						graph.ZS(edge, value);
					}
				}
			}
		}

		/// <summary>
		/// Holds up to two nodes of one layer that stand in for the two ends of one same-layer
		/// edge. Each side can be set once; a second assignment throws, which stops MR if two EIR.U
		/// nodes of the same edge claim the same side.
		/// </summary>
		private class ProxyPair {
			private VAR left;
			private VAR right;

			public ProxyPair() {
			}

			virtual internal VAR Left {
				get {
					return left;
				}

				set {
					if (left == null) {
						left = value;
					} else {
						throw new Exception("Proxy already set!");
					}
				}
			}

			virtual internal VAR Right {
				get {
					return right;
				}

				set {
					if (right == null) {
						right = value;
					} else {
						throw new Exception("Proxy already set!");
					}
				}
			}
		}

		/// <summary>
		/// DistributeNodePorts accepts an end as an anchor only if it keeps this distance per
		/// waiting end from the previous anchor and per remaining end from the node's right side.
		/// </summary>
		private const double PortSpacing = 3.0;

		/// <summary>
		/// When the largest auxiliary edge weight is above this, weights at or above
		/// WeightThreshold are divided by maxWeight / 19000 and WeightThreshold is added back.
		/// </summary>
		private const int MaximumWeight = 20000;

		/// <summary>
		/// Also the extra weight that conflicting edges get when lanes are present.
		/// </summary>
		private const int WeightThreshold = 1000;

		/// <summary>
		/// Every length entering the auxiliary graph is multiplied by Scale and rounded up to an
		/// int; solved positions are divided by Scale, or by 2 * Scale after two passes, on the way
		/// out.
		/// </summary>
		private const int Scale = 2520;

		/// <summary>
		/// Weight of an unrelaxed edge between two bend nodes when lanes exist;
		/// alignedBendWeightWithoutLanes takes its place otherwise.
		/// </summary>
		private int alignedBendWeight = 800;

		private int alignedBendWeightWithoutLanes = 16000;

		/// <summary>
		/// Weight of both edges that tie each PR(..., false) node to the common anchor.
		/// </summary>
		private int fixedNodeWeight = 32000;

		/// <summary>
		/// Starting weight of every edge before bend, median, degree, relaxation and lane
		/// adjustments.
		/// </summary>
		private int baseEdgeWeight = 40;

		/// <summary>
		/// Multiplied by each lane's largest Q to weigh the lane width constraints.
		/// </summary>
		private int laneWeight = 16000;

		/// <summary>
		/// Ratio used by ER when a node has neither J info nor ports, and by GetPortRatio for an
		/// empty port list.
		/// </summary>
		private double defaultPortRatio = 0.5;

		/// <summary>
		/// When set and some node passes PR(..., false), MR ties those nodes to one anchor node at
		/// Scale * PL(node).
		/// </summary>
		private bool anchorFixedNodes = true;

		/// <summary>
		/// Only when set does WR look for PR(..., true) nodes and switch to
		/// AssignLayerCoordinatesWithFixedNodes.
		/// </summary>
		private bool fixedNodeHandling = true;

		/// <summary>
		/// Gates AdjustFixedNodes, the zero spacing NR gives between two PR(..., false) nodes, and
		/// the relaxing of bend node edges in layers that hold such nodes.
		/// </summary>
		private bool fixedNodesEnabled = true;

		/// <summary>
		/// Time budget for MR; each BAR.R call gets maximumDuration minus the time elapsed since
		/// startTime. MR also needs ZR above graph.LA to use the crossing heuristic.
		/// </summary>
		private long maximumDuration = long.MaxValue;

		/// <summary>
		/// Set only while MR runs; NR falls back to 0 spacing when it is null.
		/// </summary>
		private NMR spacingProvider;

		private ETR layoutData;

		/// <summary>
		/// When set, MR runs BAR.R twice, the second time after auxGraph.PR has been applied to
		/// every auxiliary edge, and uses half the sum of both results.
		/// </summary>
		private bool twoPassBalancing = false;

		/// <summary>
		/// Together with ZR &gt; graph.LA, makes MR mark crossing edges as relaxed and add conflict
		/// weights from FindConflictingEdges.
		/// </summary>
		private bool crossingHeuristic = true;

		/// <summary>
		/// BR returns this for a layer in which no node has J info.
		/// </summary>
		private double defaultLayerHeight;

		/// <summary>
		/// Kept in [0, 1] by QR; multiplies the weight of each edge whose two lane ranges do not
		/// overlap.
		/// </summary>
		private double laneCrossingFactor;

		/// <summary>
		/// Stored as int; MR only tests it against 1, which makes group start-to-end edges weigh
		/// twice the total of all other weights.
		/// </summary>
		private int groupCompactionPolicy;

		/// <summary>
		/// Makes GetLayerHeight and PlaceLayer treat runs of adjacent HMA.L nodes as stacked pairs.
		/// </summary>
		private bool labelCompaction;

		/// <summary>
		/// Chooses weight 100000000 instead of 1 for the leftBorder-to-rightBorder edge.
		/// </summary>
		private bool strongBorderCompaction;

		/// <summary>
		/// Makes MR relax every edge and scale relaxed weights by the layer span of the edge's
		/// original ends.
		/// </summary>
		private bool layerSpanWeights;

		/// <summary>
		/// After a one-pass solve, MR respaces the ports of every node whose AR is 0, fewest edges
		/// first.
		/// </summary>
		private bool portBalancing;

		public MKR() {
		}

		virtual public bool IR {
			get {
				return labelCompaction;
			}
			set {
				labelCompaction = value;
			}
		}

		virtual public bool VR {
			get {
				return crossingHeuristic;
			}
			set {
				crossingHeuristic = value;
			}
		}

		virtual public bool JR {
			get {
				return strongBorderCompaction;
			}
			set {
				strongBorderCompaction = value;
			}
		}

		virtual public bool TR {
			get {
				return portBalancing;
			}
			set {
				portBalancing = value;
			}
		}

		/// <summary>
		/// The enum value is stored as its int and cast back on read.
		/// </summary>
		virtual public XVR OR {
			get {
				return (XVR) groupCompactionPolicy;
			}
			set {
				groupCompactionPolicy = (int) value;
			}
		}

		virtual public bool KR {
			get {
				return fixedNodesEnabled;
			}
			set {
				fixedNodesEnabled = value;
			}
		}

		virtual internal bool GR() {
			return anchorFixedNodes;
		}

		virtual internal void FR(bool value) {
			anchorFixedNodes = value;
		}

		virtual public bool DR {
			get {
				return fixedNodeHandling;
			}
			set {
				fixedNodeHandling = value;
			}
		}

		virtual public long ZR {
			get {
				return maximumDuration;
			}
			set {
				maximumDuration = value;
			}
		}

		/// <summary>
		/// A value such as 1.5 throws; 0.0 turns every lane-crossing weight into 0, and MR gives
		/// such edges no dummy node.
		/// </summary>
		virtual public double QR {
			get {
				return laneCrossingFactor;
			}
			set {
				if (value < 0.0 || value > 1.0) {
					throw new ArgumentException();
				}

				laneCrossingFactor = value;
			}
		}

		virtual public bool YR {
			get {
				return twoPassBalancing;
			}
			set {
				twoPassBalancing = value;
			}
		}

		/// <summary>
		/// The node's D is cast to JCR to read RS, so a node whose D is not a JCR makes the cast
		/// throw.
		/// </summary>
		private static bool IsBendNode(ETR data, VAR node) {
			return ((JCR) node.D).RS(node) == 0.0 && data.U(node).AR == EIR.L;
		}

		/// <summary>
		/// The raw sbyte values 12 and 13 are compared; MR later treats AR == EIR.G as the group
		/// start and the other value as the group end.
		/// </summary>
		private static bool IsGroupBorder(ETR data, VAR node) {
			sbyte type = (sbyte) data.U(node).AR;

			return type == 12 || type == 13;
		}

		/// <summary>
		/// For layers from 1 on, splits each layer into segments, closing one at the last node or
		/// at a node whose JR is 1 and that, like its source node.KR.Q, is a bend node. Each edge
		/// on the KR/LR chain of a segment's nodes is marked when its Q's position lies outside
		/// [lowerBound, upperBound]. For example, with 5 nodes in the previous layer and a bend
		/// chain entering the second node of this layer from position 2, the first segment allows
		/// positions -1..2 and the next allows 2..5.
		/// </summary>
		private void MarkBendEdges(HTR layers, ETR data, NXR marked, int[] positions) {
			int layerCount = layers.V();

			for (int layer = 1; layer < layerCount; layer++) {
				int lowerBound = -1;

				int start = 0;
				int index = 0;

				GRR startCell = layers.W(layer).O.WR;

				for (GRR cell = startCell; cell != null; cell = cell.U()) {
					VAR node = (VAR) cell.M;
					VAR source = null;

					bool isBend = false;

					if (node.JR == 1) {
						source = node.KR.Q;

						if (MKR.IsBendNode(data, source) && MKR.IsBendNode(data, node)) {
							isBend = true;
						}
					}

					if (index == layers.W(layer).O.Count - 1 || isBend) {
						// A bend-chain node caps the segment at its source's position; the last
						// segment uses the previous layer's node count, which no position can
						// exceed.
						int upperBound = isBend ? positions[source.Z] : layers.W(layer - 1).O.Count;

						// start and startCell carry over between segments, so each node of the
						// layer is visited exactly once here.
						for (; start <= index; start++) {
							VAR current = (VAR) startCell.M;

							for (OXR edge = current.KR; edge != null; edge = edge.LR) {
								int position = positions[edge.Q.Z];

								if (position < lowerBound || position > upperBound) {
									marked.Z(edge, true);
								}
							}

							startCell = startCell.U();
						}

						// Keeps the lower bound from moving back when a later chain enters at a
						// smaller position.
						lowerBound = System.Math.Max(lowerBound, upperBound);
					}

					index++;
				}
			}
		}

		/// <summary>
		/// Collects the ZR edges of every node of a layer and marks both edges of each crossing
		/// pair. Crosses throws unless both sources share K and both targets share K, so all edges
		/// collected for one layer must span the same two K values.
		/// </summary>
		private void MarkCrossingEdges(HTR layers, ETR data, NXR marked) {
			int layerCount = layers.V();

			for (int layerIndex = 1; layerIndex < layerCount; layerIndex++) {
				YXR edges = new YXR();
				NTR layer = layers.W(layerIndex);

				IRR nodes = layer.O.EA();

				while (nodes.Q) {
					VAR node = nodes.IR;
					edges.G((ZY) node.ZR());
					nodes.P();
				}

				OXR[] edgeArray = edges.BA();

				for (int i = 0; i < edgeArray.Length; i++) {
					OXR first = edgeArray[i];

					for (int j = i + 1; j < edgeArray.Length; j++) {
						OXR second = edgeArray[j];

						if (MKR.Crosses(first, second, data)) {
							marked.Z(first, true);
							marked.Z(second, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Same segmentation as MarkBendEdges, but a segment closes at a node whose JR is 1 that
		/// IsGroupBorder selects; its source need not be a bend node. Edges reaching outside the
		/// segment's bounds are put into both marked and critical, so FindConflictingEdges later
		/// skips them.
		/// </summary>
		private void MarkGroupEdges(HTR layers, ETR data, NXR marked, NXR critical, int[] positions) {
			int layerCount = layers.V();

			for (int layer = 1; layer < layerCount; layer++) {
				int lowerBound = -1;

				int start = 0;
				int index = 0;

				GRR startCell = layers.W(layer).O.WR;

				for (GRR cell = startCell; cell != null; cell = cell.U()) {
					VAR node = (VAR) cell.M;
					VAR source = null;

					bool isBorder = false;

					if (node.JR == 1) {
						source = node.KR.Q;

						if (MKR.IsGroupBorder(data, node)) {
							isBorder = true;
						}
					}

					if (index == layers.W(layer).O.Count - 1 || isBorder) {
						int upperBound = isBorder ? positions[source.Z] : layers.W(layer - 1).O.Count;

						for (; start <= index; start++) {
							VAR current = (VAR) startCell.M;

							for (OXR edge = current.KR; edge != null; edge = edge.LR) {
								int position = positions[edge.Q.Z];

								if (position < lowerBound || position > upperBound) {
									marked.Z(edge, true);
									critical.Z(edge, true);
								}
							}

							startCell = startCell.U();
						}

						lowerBound = System.Math.Max(lowerBound, upperBound);
					}

					index++;
				}
			}
		}

		/// <summary>
		/// The PR scan stops at the first node it accepts; if none is accepted, or
		/// fixedNodeHandling is off, layers are stacked by AssignLayerCoordinates.
		/// </summary>
		virtual public void WR(JCR graph, ETR data, HTR layers) {
			if (fixedNodeHandling) {
				bool hasFixed = false;

				for (IRR nodes = graph.CA(); nodes.Q; nodes.P()) {
					if (PR(graph, data, nodes.IR, true)) {
						hasFixed = true;

						break;
					}
				}

				if (hasFixed) {
					AssignLayerCoordinatesWithFixedNodes(layers, graph, data);
				} else {
					AssignLayerCoordinates(layers, graph, data);
				}

				return;
			}

			AssignLayerCoordinates(layers, graph, data);
		}

		/// <summary>
		/// Stacks layers with no extra gap: each layer's band starts after the previous band and
		/// both overhangs. For example, layers of heights 30 and 40 without insets span y 0 to 30
		/// and 30 to 70.
		/// </summary>
		private void AssignLayerCoordinates(HTR layers, JCR graph, ETR data) {
			double y = 0.0;

			for (int i = 0; i < layers.V(); i++) {
				NTR layer = layers.W(i);
				double height = BR(graph, data, layer);

				// The band is at least as high as the tallest node or stacked label pair, even
				// when BR found a smaller J.O.
				height = System.Math.Max(height, GetLayerHeight(graph, (FXR) layer.O, data));
				y += GetTopOverhang(graph, data, i, (FXR) layer.O, height, y);
				PlaceLayer(graph, data, i, (FXR) layer.O, height, y);
				y += height;
				// GetBottomOverhang reads graph.NL of the nodes PlaceLayer has just positioned, so
				// it must run after PlaceLayer and after y has been moved past the band.
				y += GetBottomOverhang(graph, (FXR) layer.O, y);
			}
		}

		/// <summary>
		/// Returns 0 when either node's JR is 0; otherwise the larger G of the T info of both
		/// nodes' KR edges, with a missing T counted as 0.
		/// </summary>
		internal static double L(VAR first, VAR second, ETR data) {
			if (first.JR == 0 || second.JR == 0) {
				return 0.0;
			}

			ZIR firstInfo = data.S(first.KR).T;

			double height = firstInfo == null ? 0.0 : firstInfo.G;

			ZIR secondInfo = data.S(second.KR).T;

			if (secondInfo == null) {
				return height;
			}

			return System.Math.Max(height, secondInfo.G);
		}

		private static double LabelPairHeight(VAR first, VAR second, ETR data) {
			JCR graph = (JCR) first.D;

			// Returns 0 when the first node's D is null; otherwise both AS values plus L of the
			// pair.
			return graph != null ? graph.AS(first) + graph.AS(second) + MKR.L(first, second, data) : 0.0;
		}

		/// <summary>
		/// Takes the largest AS in the layer. With labelCompaction, each pair of adjacent HMA.L
		/// nodes also needs the sum of both AS plus L. For example, AS 10 and 12 with L 4 need 26.
		/// </summary>
		private double GetLayerHeight(JCR graph, FXR nodes, ETR data) {
			double height = 0.0;

			VAR previous = null;

			for (GRR cell = nodes.WR; cell != null; cell = cell.U()) {
				VAR node = (VAR) cell.M;

				double nodeHeight = graph.AS(node);

				height = System.Math.Max(height, nodeHeight);

				if (labelCompaction && HMA.L(previous) && HMA.L(node)) {
					height = System.Math.Max(height, MKR.LabelPairHeight(previous, node, data));
				}

				previous = node;
			}

			return height;
		}

		/// <summary>
		/// Returns false for the layer's last cell, which has no next node.
		/// </summary>
		private static bool NextIsLabelNode(GRR cell) {
			if (cell.U() == null) {
				return false;
			}

			VAR next = (VAR) cell.U().M;

			return HMA.L(next);
		}

		/// <summary>
		/// Passes y + ratio * (height - AS) + AS / 2 as the second coordinate. For example, height
		/// 40, AS 10 and ratio 0.5 give y + 20. With labelCompaction, adjacent HMA.L nodes
		/// alternate ratios: a label node followed by another gets 0, the next gets 1, then 0
		/// again, and any other node resets the run to 0.5.
		/// </summary>
		private void PlaceLayer(JCR graph, ETR data, int layerIndex, FXR nodes, double height, double y) {
			double previousRatio = 0.5;

			for (GRR cell = nodes.WR; cell != null; cell = cell.U()) {
				VAR node = (VAR) cell.M;
				double nodeHeight = graph.AS(node);

				double ratio = ER(graph, data, node, layerIndex, height);

				if (labelCompaction && HMA.L(node)) {
					if (previousRatio != 0.5) {
						// Any previous ratio other than 0 gives 0, so a previous value such as 0.3
						// also gives 0.
						ratio = previousRatio == 0.0 ? 1 : 0;
					} else if (MKR.NextIsLabelNode(cell)) {
						ratio = 0.0;
					}

					previousRatio = ratio;
				} else {
					previousRatio = 0.5;
				}

				graph.US(node, graph.PL(node), (y + ratio * (height - nodeHeight)) + nodeHeight * 0.5);
			}
		}

		/// <summary>
		/// For each node whose LZR S is positive, S minus the room above the node inside the band
		/// is the part that sticks out. For example, S 10, height 40, AS 20 and ratio 0.25 give 10
		/// - 5 = 5. The largest value, at least 0, is returned.
		/// </summary>
		private double GetTopOverhang(JCR graph, ETR data, int layerIndex, FXR nodes, double height, double y) {
			double overhang = 0.0;

			for (GRR cell = nodes.WR; cell != null; cell = cell.U()) {
				VAR node = (VAR) cell.M;
				LZR insets = LZR.T(graph, node);

				if (!(insets.S > 0)) {
					continue;
				}

				double ratio = ER(graph, data, node, layerIndex, height);
				double value = insets.S - ratio * (height - graph.AS(node));

				overhang = System.Math.Max(overhang, value);
			}

			return overhang;
		}

		/// <summary>
		/// y is already past the band here, so bottom + W - y is how far a node's NL + AS plus W
		/// reaches below it. For example, y 70, NL 50, AS 20 and W 8 give 8.
		/// </summary>
		private double GetBottomOverhang(JCR graph, FXR nodes, double y) {
			double overhang = 0.0;

			for (GRR cell = nodes.WR; cell != null; cell = cell.U()) {
				VAR node = (VAR) cell.M;

				LZR insets = LZR.T(graph, node);

				if (!(insets.W > 0)) {
					continue;
				}

				double bottom = graph.NL(node) + graph.AS(node);

				overhang = System.Math.Max(overhang, (bottom + insets.W) - y);
			}

			return overhang;
		}

		/// <summary>
		/// Nodes that pass PR(..., true) keep their BL. Other nodes with AS below 1 go to fixedY:
		/// the BL of the last PR node passed, or the midpoint between it and the next one, or
		/// fixedNode's BL before the first. For example, PR nodes at 100 and 140 put such a node at
		/// 120. Larger nodes are placed as in PlaceLayer, without label compaction.
		/// </summary>
		private void PlaceLayerWithFixedNode(JCR graph, ETR data, int layerIndex, VAR fixedNode, FXR nodes, double height, double y) {
			double fixedY = graph.BL(fixedNode);

			GRR nextFixed = nodes.WR;

			// The search starts at fixedNode, which the caller sets to the first PR node of the
			// layer in list order.
			while (nextFixed != null && !nextFixed.M.Equals(fixedNode)) {
				nextFixed = nextFixed.U();
			}

			GRR lastFixed = null;
			GRR cell = nodes.WR;

			while (cell != null) {
				if ((object) cell == (object) nextFixed) {
					lastFixed = cell;
					nextFixed = nextFixed.U();

					while (nextFixed != null && !PR(graph, data, (VAR) nextFixed.M, true)) {
						nextFixed = nextFixed.U();
					}

					if (nextFixed != null) {
						fixedY = 0.5 * (graph.BL((VAR) nextFixed.M) + graph.BL((VAR) lastFixed.M));
					} else {
						fixedY = graph.BL((VAR) lastFixed.M);
					}
				}

				VAR node = (VAR) cell.M;

				if (PR(graph, data, node, true)) {
					graph.US(node, graph.PL(node), graph.BL(node));
				} else {
					double nodeHeight = graph.AS(node);
					double ratio = ER(graph, data, node, layerIndex, height);

					double top;

					if (nodeHeight < 1) {
						top = fixedY;
					} else {
						top = y + ratio * (height - nodeHeight);
					}

					graph.US(node, graph.PL(node), top + nodeHeight * 0.5);
				}

				cell = cell.U();
			}
		}

		/// <summary>
		/// Each layer with at least one PR(..., true) node is placed around the NL..NL + AS span of
		/// those nodes. Layers between two such layers share the free space equally. Layers before
		/// the first such layer and after the last are stacked at distance 20. Only layers whose K
		/// is 0 record insets and PR nodes; the others keep zero insets.
		/// </summary>
		private void AssignLayerCoordinatesWithFixedNodes(HTR layers, JCR graph, ETR data) {
			VAR[] fixedNodes = new VAR[layers.V()];

			double[] tops = new double[layers.V()];
			double[] heights = new double[layers.V()];
			double[] topInsets = new double[layers.V()];
			double[] bottomInsets = new double[layers.V()];

			double distance = 20.0;

			int lastFixedLayer = -1;

			for (int layerIndex = 0; layerIndex < layers.V(); layerIndex++) {
				NTR layer = layers.W(layerIndex);

				heights[layerIndex] = System.Math.Max(BR(graph, data, layer), GetLayerHeight(graph, (FXR) layer.O, data));

				if ((sbyte) layer.K != 0) {
					continue;
				}

				double minY = double.MaxValue;
				double maxY = double.MinValue;

				for (IRR nodes = layer.O.EA(); nodes.Q; nodes.P()) {
					VAR node = nodes.IR;
					LZR insets = LZR.T(graph, node);

					topInsets[layerIndex] = System.Math.Max(topInsets[layerIndex], insets.S);
					bottomInsets[layerIndex] = System.Math.Max(bottomInsets[layerIndex], insets.W);

					if (!PR(graph, data, node, true)) {
						continue;
					}

					if (fixedNodes[layerIndex] == null) {
						fixedNodes[layerIndex] = node;
					}

					minY = System.Math.Min(minY, graph.NL(node));
					maxY = System.Math.Max(maxY, graph.NL(node) + graph.AS(node));
				}

				if (fixedNodes[layerIndex] == null) {
					continue;
				}

				// A layer taller than its PR span grows equally on both sides. For example, height
				// 50 over a span of 30 adds 10 above and 10 below. A shorter layer takes the span
				// as its height.
				if (heights[layerIndex] > maxY - minY) {
					double extra = (heights[layerIndex] - (maxY - minY)) * 0.5;

					minY -= extra;
					maxY += extra;
				} else {
					heights[layerIndex] = maxY - minY;
				}

				tops[layerIndex] = minY;

				if (layerIndex > 0) {
					double occupied = 0.0;

					// Sums the bands and insets of the layers between the previous PR layer and
					// this one.
					for (int i = layerIndex - 1; i > lastFixedLayer; i--) {
						occupied += heights[i] + topInsets[i] + bottomInsets[i];
					}

					double gap = distance;

					if (lastFixedLayer > -1) {
						double free = tops[layerIndex] - topInsets[layerIndex] - (tops[lastFixedLayer] + heights[lastFixedLayer] + bottomInsets[lastFixedLayer]);

						// For example, a previous PR layer ending at 30, this layer's top at 200
						// and two 20-high layers between give gap (170 - 40) / 3, about 43.33.
						// Before the first PR layer the gap stays at distance.
						gap = (free - occupied) / (layerIndex - lastFixedLayer);
					}

					for (int i = layerIndex - 1; i > lastFixedLayer; i--) {
						// Walks upward from the PR layer, so each top depends on the top just
						// computed below it.
						tops[i] = tops[i + 1] - topInsets[i + 1] - bottomInsets[i] - heights[i] - gap;
					}
				}

				lastFixedLayer = layerIndex;
			}

			if (lastFixedLayer > -1) {
				// Layers after the last PR layer follow it at distance 20 plus insets.
				for (int i = lastFixedLayer + 1; i < layers.V(); i++) {
					tops[i] = tops[i - 1] + heights[i - 1] + bottomInsets[i - 1] + topInsets[i] + distance;
				}
			}

			for (int i = 0; i < layers.V(); i++) {
				NTR layer = layers.W(i);

				if (fixedNodes[i] == null) {
					PlaceLayer(graph, data, i, (FXR) layer.O, heights[i], tops[i]);
				} else {
					PlaceLayerWithFixedNode(graph, data, i, fixedNodes[i], (FXR) layer.O, heights[i], tops[i]);
				}
			}
		}

		/// <summary>
		/// Returns false for a null node, a missing info or a nonzero AR. Otherwise checkLayer true
		/// accepts I.V equal to PIR.M or PIR.U, and checkLayer false accepts PIR.W or PIR.U. The y
		/// code passes true; MR and its helpers pass false.
		/// </summary>
		protected virtual bool PR(JCR graph, ETR data, VAR node, bool checkLayer) {
			if (node == null) {
				return false;
			}

			QTR info = data.U(node);

			if (checkLayer) {
				if (info == null) {
					return false;
				}

				if ((sbyte) info.AR != 0) {
					return false;
				}

				if (info.I.V == PIR.M) {
					return true;
				}

				return info.I.V == PIR.U;
			}

			if (info == null) {
				return false;
			}

			if ((sbyte) info.AR != 0) {
				return false;
			}

			if (info.I.V == PIR.W) {
				return true;
			}

			return info.I.V == PIR.U;
		}

		/// <summary>
		/// Takes the largest J.O among nodes whose U(node).J is set, and returns defaultLayerHeight
		/// if no node has one. Every node must have U info, since J is read without a null check.
		/// </summary>
		protected virtual double BR(JCR graph, ETR data, NTR layer) {
			double height = 0.0;

			bool found = false;

			for (GRR cell = layer.O.WR; cell != null; cell = cell.U()) {
				VAR node = (VAR) cell.M;

				IOR info = data.U(node).J;

				if (info == null) {
					continue;
				}

				found = true;
				height = System.Math.Max(height, info.O);
			}

			if (!found) {
				return defaultLayerHeight;
			}

			return height;
		}

		/// <summary>
		/// Each port with UR counts 0.5, a port with WR but not UR counts 1, and any other counts
		/// 0; the sum is divided by the port count. For example, two UR ports, one WR port and one
		/// plain port give 2 / 4 = 0.5.
		/// </summary>
		private double GetPortRatio(KRA ports) {
			if (ports.P) {
				return defaultPortRatio;
			}

			double sum = 0.0;

			QE cursor = ports.YR();

			while (cursor.J) {
				OQR port = ((CDR) cursor.T()).O;

				if (port.UR) {
					sum = sum + 0.5;
				} else if (port.WR) {
					sum++;
				}
			}

			return sum / ports.Count;
		}

		/// <summary>
		/// A node's own J info wins; then the ratio derived from HMA.R ports; then
		/// defaultPortRatio.
		/// </summary>
		protected virtual double ER(JCR graph, ETR data, VAR node, int layerIndex, double height) {
			IOR info = data.U(node).J;

			if (info != null) {
				return info.J;
			}

			KRA ports = HMA.R(node);

			if (ports != null) {
				return GetPortRatio(ports);
			}

			return defaultPortRatio;
		}

		/// <summary>
		/// Builds one auxiliary node per node (or shared with a group, alignment target or bend
		/// chain), constrains neighbors in each layer, turns each edge into a weighted dummy node,
		/// adds anchor and border edges, normalizes weights, runs BAR.R, and writes the positions
		/// back. Its steps share positionInLayer, laneStart/laneEnd, relaxedEdges, criticalEdges,
		/// nodeMap and portOffsets, so their order matters.
		/// </summary>
		virtual public void MR(JCR graph, ETR data, HTR layers, NMR spacing) {
			long startTime = DOL.U();

			layoutData = data;
			spacingProvider = spacing;

			// Indexed by node.Z. laneStart and laneEnd hold the range from lane.MR, or -1 for a
			// node without a lane.
			int[] positionInLayer = new int[graph.XA];
			int[] laneStart = new int[graph.XA];
			int[] laneEnd = new int[graph.XA];

			int maxLane = -1;

			bool hasFixedNodes = false;

			for (int layerIndex = 0; layerIndex < layers.V(); layerIndex++) {
				int position = 0;
				NTR layer = layers.W(layerIndex);
				OLR lanes = layer.V;

				for (GRR cell = layer.O.WR; cell != null; cell = cell.U()) {
					VAR node = (VAR) cell.M;

					if (PR(graph, data, node, false)) {
						hasFixedNodes = true;
					}

					int id = node.Z;

					positionInLayer[id] = position++;

					VKR lane = layoutData.U(node).V;

					if (lane != null) {
						VKR.IKR range = lane.MR(lanes);

						laneStart[id] = range.R();
						laneEnd[id] = range.L();

						maxLane = System.Math.Max(maxLane, range.L());

						continue;
					}

					laneStart[id] = -1;
					laneEnd[id] = -1;
				}
			}

			// The heuristic needs both VR and a time budget ZR larger than graph.LA.
			bool useCrossingHeuristic = VR && ZR > graph.LA;

			BXR alignmentMap = graph.IR(BUR.AL);
			BXR alignWithMap = graph.IR(
				"y.layout.hierarchic.incremental.SimlexNodePlacer.NODE_TO_ALIGN_WITH"
			);

			// True for an edge means it is relaxed. A relaxed edge gets half weight or less later,
			// and a bend node on an unrelaxed KR edge from another bend node shares that node's
			// auxiliary node.
			NXR relaxedEdges = UZL.L(new bool[graph.AA]);

			// Only one source of relaxed marks is used: with alignment data, each edge not chosen
			// by SelectAlignedEdges is relaxed; otherwise crossing pairs or bend-segment marks are
			// used.
			if (alignmentMap != null || alignWithMap != null) {
				NXR alignedEdges = UZL.L(new bool[graph.AA]);

				SelectAlignedEdges(graph, layers, data, alignedEdges, alignWithMap);

				PXR edges = graph.GA();

				while (edges.Q) {
					OXR edge = edges.UR;

					relaxedEdges.Z(edge, !alignedEdges.K(edge));

					edges.P();
				}
			} else if (useCrossingHeuristic) {
				MarkCrossingEdges(layers, data, relaxedEdges);
			} else {
				MarkBendEdges(layers, data, relaxedEdges, positionInLayer);
			}

			// Critical edges are left out of FindConflictingEdges, so they never get the conflict
			// bonus.
			NXR criticalEdges = UZL.W();

			// Group segment marks are added on top of whichever marks were chosen above.
			MarkGroupEdges(layers, data, relaxedEdges, criticalEdges, positionInLayer);

			zaldaNia.jalsaTro.Algorithms.Graph auxGraph = new zaldaNia.jalsaTro.Algorithms.Graph();

			GN.AR(graph, auxGraph);

			// Every auxiliary edge gets an int weight and an int length in these two maps, lengths
			// already multiplied by Scale.
			NXR weights = auxGraph.RL();
			NXR lengths = auxGraph.RL();

			// edgeDummies[edge.Z] holds the auxiliary node made for a weighted edge, or null when
			// none was made; the conflict bonus and the two-pass length swap read it.
			VAR[] edgeDummies = new VAR[graph.AA];
			VAR[] nodeMap = new VAR[graph.XA];

			// Every layer's first non-Z node is constrained from leftBorder or a lane separator,
			// and its last one toward rightBorder.
			VAR leftBorder = auxGraph.KR();
			VAR rightBorder = auxGraph.KR();
			VAR fixedAnchor = null;

			// laneCount is 0 when no node has a lane; then laneSeparators stays null and every
			// laneStart is -1.
			int laneCount = maxLane + 1;

			double[] laneLeft = null;
			double[] laneRight = null;

			VAR[] laneSeparators = null;

			if (laneCount > 0) {
				// Separator i lies between lane i and lane i + 1, so laneCount lanes need
				// laneCount - 1 separators.
				laneSeparators = new VAR[laneCount - 1];

				laneLeft = new double[laneCount];
				laneRight = new double[laneCount];
				double[] laneWeights = new double[laneCount];
				double[] laneMinWidths = new double[laneCount];

				// Collects each lane's largest XR, RR, H and Q over all its nodes; positionInLayer
				// is refilled with the same values.
				for (int layerIndex = 0; layerIndex < layers.V(); layerIndex++) {
					int position = 0;

					for (GRR cell = layers.W(layerIndex).O.WR; cell != null; cell = cell.U()) {
						VAR node = (VAR) cell.M;

						int id = node.Z;

						positionInLayer[id] = position++;

						VKR lane = layoutData.U(node).V;

						if (lane != null) {
							int laneIndex = lane.IR;

							laneLeft[laneIndex] = System.Math.Max(laneLeft[laneIndex], lane.XR);
							laneRight[laneIndex] = System.Math.Max(laneRight[laneIndex], lane.RR);
							laneMinWidths[laneIndex] = System.Math.Max(laneMinWidths[laneIndex], lane.H);
							laneWeights[laneIndex] = System.Math.Max(laneWeights[laneIndex], lane.Q);
						}
					}
				}

				for (int i = 0; i < laneCount - 1; i++) {
					laneSeparators[i] = auxGraph.KR();

					if (i > 0) {
						// Lane i between separators i - 1 and i must be at least its largest H
						// wide.
						AddConstraint(
							laneSeparators[i - 1],
							laneSeparators[i],
							laneMinWidths[i],
							laneWeight * laneWeights[i],
							auxGraph,
							weights,
							lengths
						);
					}
				}

				if (laneCount > 1) {
					// The outer lanes subtract their side margin from the minimum width. For a
					// single lane with H 100, XR 10 and RR 5, the border distance is 85.
					AddConstraint(leftBorder, laneSeparators[0], laneMinWidths[0] - laneLeft[0], laneWeight * laneWeights[0], auxGraph, weights, lengths);
					AddConstraint(
						laneSeparators[laneCount - 2],
						rightBorder,
						laneMinWidths[laneCount - 1] - laneRight[laneCount - 1],
						laneWeight * laneWeights[laneCount - 1],
						auxGraph,
						weights,
						lengths
					);
				} else {
					AddConstraint(
						leftBorder,
						rightBorder,
						laneMinWidths[0] - laneLeft[0] - laneRight[0],
						laneWeight * laneWeights[0],
						auxGraph,
						weights,
						lengths
					);
				}

				if (laneSeparators != null) {
					PXR edges = graph.GA();

					while (edges.Q) {
						OXR edge = edges.UR;
						int sourceId = edge.Q.Z;
						int targetId = edge.P.Z;

						// An edge whose ends start in different lanes, or whose source has no
						// lane, is relaxed. It also becomes critical if its lanes do not overlap
						// or it was already relaxed. For example, a source in lane 0 and a target
						// in lanes 2..3 do not overlap.
						if (laneStart[sourceId] != laneStart[targetId] || laneStart[sourceId] == -1) {
							bool crossesLanes = laneStart[sourceId] >= 0 && laneStart[targetId] >= 0 && (laneStart[sourceId] > laneEnd[targetId] || laneStart[targetId] > laneEnd[sourceId]);

							if (crossesLanes || relaxedEdges.K(edge)) {
								criticalEdges.Z(edge, true);
							}

							relaxedEdges.Z(edge, true);
						}

						edges.P();
					}
				}
			}

			if (fixedNodesEnabled) {
				if (hasFixedNodes) {
					for (int layerIndex = 0; layerIndex < layers.V(); layerIndex++) {
						NTR layer = layers.W(layerIndex);

						bool layerHasFixed = false;

						for (GRR cell = layer.O.WR; cell != null; cell = cell.U()) {
							VAR node = (VAR) cell.M;

							if (PR(graph, data, node, false)) {
								layerHasFixed = true;

								break;
							}
						}

						// In a layer with a PR(..., false) node, both the KR and the OR edge of
						// each bend node become relaxed and critical, so no bend chain shares an
						// auxiliary node there.
						if (layerHasFixed) {
							for (GRR cell = layer.O.WR; cell != null; cell = cell.U()) {
								VAR node = (VAR) cell.M;

								if (MKR.IsBendNode(data, node)) {
									relaxedEdges.Z(node.KR, true);
									relaxedEdges.Z(node.OR, true);
									criticalEdges.Z(node.KR, true);
									criticalEdges.Z(node.OR, true);
								}
							}
						}
					}
				}
			}

			// With XA set every edge is relaxed, and its weight is later scaled by layer span.
			if (XA) {
				PXR edges = graph.GA();

				while (edges.Q) {
					OXR edge = edges.UR;

					relaxedEdges.Z(edge, true);

					edges.P();
				}
			}

			int borderWeight = JR ? 100000000 : 1;

			// In two-pass mode without lanes the border edge is created but gets no weight entry.
			if (!twoPassBalancing) {
				OXR borderEdge = auxGraph.GR(leftBorder, rightBorder);

				weights.P(borderEdge, borderWeight);
			} else {
				OXR borderEdge = auxGraph.GR(leftBorder, rightBorder);

				if (laneCount != 0) {
					weights.P(borderEdge, borderWeight);
				}
			}

			int bendWeight = laneCount == 0 ? alignedBendWeightWithoutLanes : alignedBendWeight;

			// Map a group node (info.O) to one auxiliary node reused in every layer, so a group's
			// start and end borders share a position across layers.
			CTL groupStarts = new OOL();
			CTL groupEnds = new OOL();
			YXR groupEdges = new YXR();

			int sameLayerCount = 0;

			// Per-node shift subtracted from the final x and folded into GetSpacing. It is filled
			// only for the P end of aligned edges that CanShiftPorts allows.
			KRR portOffsets = UZL.S();
			KRR alignTargets = null;

			// Each unrelaxed edge here is an aligned edge: its P node is mapped to its Q node
			// through alignTargets so both share one auxiliary node, and its ports are spread
			// around the edge with gap 0.5. Entries from alignWithMap are added after the aligned
			// edges.
			if (alignmentMap != null || alignWithMap != null) {
				YXR alignedEdges = new YXR();

				PXR edges = graph.GA();

				while (edges.Q) {
					OXR edge = edges.UR;

					if (!relaxedEdges.K(edge)) {
						alignedEdges.K(edge);

						if (MKR.CanShiftPorts(edge.P, graph, layoutData)) {
							portOffsets.Q(edge.P, graph.DS(edge).U);
						}
					}

					edges.P();
				}

				alignTargets = UZL.S();

				PXR aligned = alignedEdges.ZA();

				while (aligned.Q) {
					OXR edge = aligned.UR;

					alignTargets.D(edge.P, edge.Q);

					DistributeEdgePorts(edge, graph, data, 0.5, true, portOffsets);
					aligned.P();
				}

				if (alignWithMap != null) {
					IRR nodes = graph.CA();

					while (nodes.Q) {
						VAR node = nodes.IR;

						if (alignWithMap.O(node) != null) {
							alignTargets.D(node, alignWithMap.O(node));
						}

						nodes.P();
					}
				}
			}

			// HR reads layoutData, so it must run after layoutData is set at the start of MR.
			this.HR(layers);

			for (int layerIndex = 0; layerIndex < layers.V(); layerIndex++) {
				NTR layer = layers.W(layerIndex);

				// The per-layer state holds the last auxiliary node of each kind. upper* and
				// lower* track EIR.S/EIR.U nodes by side, regular* the last node whose AR is 0,
				// and previous* the last node that is none of EIR.S, EIR.U or EIR.Z.
				double upperReach = double.MinValue;
				double lowerReach = double.MaxValue;
				VAR lowerNode = null;
				VAR lowerAux = null;
				QTR lowerInfo = null;
				VAR lowerOwner = null;
				VAR upperNode = null;
				VAR upperAux = null;
				QTR upperInfo = null;
				VAR upperOwner = null;
				VAR regularNode = null;
				VAR regularAux = null;
				VAR previousNode = null;
				VAR previousAux = null;

				CTL groupStartNodes = new OOL();

				// An EIR.Z node on one side becomes that side's border; the next node with a port
				// on that side is constrained from it, and run holds the last node that had such a
				// port.
				VAR upperBorder = null;
				VAR upperRun = null;
				VAR lowerBorder = null;
				VAR lowerRun = null;

				// Groups opened in this layer and not yet closed; the next EIR.Z node on a side is
				// constrained from the innermost open group's start and empties that side's list.
				DXR openUpperGroups = new KRA(16);
				DXR openLowerGroups = new KRA(16);

				OOL proxies = new OOL();

				IRR layerNodes = layer.O.EA();

				// First pass: the edge's two EIR.U nodes are registered as Left or Right before
				// the second pass reaches either. For example, with Q at F 2, P at F 5 and the
				// node's O equal to Q, the node is Left.
				while (layerNodes.Q) {
					VAR node = layerNodes.IR;
					QTR info = layoutData.U(node);

					if (info.AR == EIR.U) {
						OXR sameLayerEdge = info.T;

						if (!proxies.O(sameLayerEdge)) {
							proxies.G(sameLayerEdge, new MKR.ProxyPair());
						}

						ProxyPair pair = (ProxyPair) proxies.K(sameLayerEdge);

						if (layoutData.U(sameLayerEdge.Q).F < layoutData.U(sameLayerEdge.P).F) {
							if ((object) sameLayerEdge.Q == (object) info.O) {
								pair.Left = node;
							} else {
								pair.Right = node;
							}
						} else if ((object) sameLayerEdge.Q == (object) info.O) {
							pair.Right = node;
						} else {
							pair.Left = node;
						}
					}

					layerNodes.P();
				}

				TAR proxyNodes = new TAR();

				// Second pass, in layer order: chooses each node's auxiliary node, then adds
				// constraints against the nodes seen before it.
				for (GRR cell = layer.O.WR; cell != null; cell = cell.U()) {
					VAR node = (VAR) cell.M;
					int id = node.Z;

					QTR info = data.U(node);
					VAR owner = null;
					VAR aux;

					if (MKR.IsGroupBorder(data, node)) {
						QTR borderInfo = data.U(node);

						// A group start reuses the group's start node across layers and opens the
						// group on both sides.
						if (borderInfo.AR == EIR.G) {
							VAR groupStart = (VAR) groupStarts.K(borderInfo.O);

							if (groupStart == null) {
								groupStart = auxGraph.KR();

								groupStarts.G(borderInfo.O, groupStart);
							}

							nodeMap[id] = aux = groupStart;

							groupStartNodes.G(borderInfo.O, node);

							openUpperGroups.K(borderInfo.O);
							openLowerGroups.K(borderInfo.O);
						} else {
							VAR groupEnd = (VAR) groupEnds.K(borderInfo.O);

							if (groupEnd == null) {
								groupEnd = auxGraph.KR();

								groupEnds.G(borderInfo.O, groupEnd);
							}

							nodeMap[id] = aux = groupEnd;

							// A group end follows the open border on either side if that border
							// belongs to the same group, and closes the group if it is innermost.
							if (upperBorder != null && (object) data.U(upperBorder).O == (object) borderInfo.O) {
								AddConstraint(
									nodeMap[upperBorder.Z],
									aux,
									GetSpacing(graph, layer, upperBorder, node, portOffsets),
									0,
									auxGraph,
									weights,
									lengths
								);
							}

							if (lowerBorder != null && (object) data.U(lowerBorder).O == (object) borderInfo.O) {
								AddConstraint(
									nodeMap[lowerBorder.Z],
									aux,
									GetSpacing(graph, layer, lowerBorder, node, portOffsets),
									0,
									auxGraph,
									weights,
									lengths
								);
							}

							if (openUpperGroups.Count > 0 && openUpperGroups.UA(openUpperGroups.Count - 1) == (object) borderInfo.O) {
								openUpperGroups.SA(openUpperGroups.Count - 1);
							}

							if (openLowerGroups.Count > 0 && openLowerGroups.UA(openLowerGroups.Count - 1) == (object) borderInfo.O) {
								openLowerGroups.SA(openLowerGroups.Count - 1);
							}
						}
					} else if (alignTargets != null && alignTargets.O(node) != null) {
						// Reads nodeMap of the alignment target, which is only filled for nodes of
						// layers already processed.
						VAR target = nodeMap[((VAR) alignTargets.O(node)).Z];

						nodeMap[id] = aux = target;
					} else if (alignTargets == null && MKR.IsBendNode(data, node) && MKR.IsBendNode(data, node.KR.Q) && !relaxedEdges.K(node.KR)) {
						VAR target = nodeMap[node.KR.Q.Z];

						nodeMap[id] = aux = target;
					} else {
						nodeMap[id] = aux = auxGraph.KR();
					}

					if (info.AR == EIR.U) {
						proxyNodes.K(node);
					}

					// For non-Z nodes, takes the smallest port coordinate on each side. The upper
					// side uses CL(...).T.R of KR edges and the lower side CL(...).J.R of OR
					// edges; same-layer edges join the side named by their YTR.AR.
					if (info.AR != EIR.Z) {
						double upperPort = double.MaxValue;
						double lowerPort = double.MaxValue;

						if (node.JR > 0) {
							for (OXR inEdge = node.KR; inEdge != null; inEdge = inEdge.LR) {
								upperPort = System.Math.Min(upperPort, graph.CL(inEdge).T.R);
							}
						}

						if (node.TR > 0) {
							for (OXR outEdge = node.OR; outEdge != null; outEdge = outEdge.AR) {
								lowerPort = System.Math.Min(lowerPort, graph.CL(outEdge).J.R);
							}
						}

						GRR sameLayer = info.P;

						if (sameLayer != null) {
							for (GRR sameCell = sameLayer; sameCell != null; sameCell = sameCell.U()) {
								OXR sameEdge = (OXR) sameCell.M;
								double portX;

								if ((object) sameEdge.Q == (object) node) {
									portX = graph.CL(sameEdge).J.R;
								} else {
									portX = graph.CL(sameEdge).T.R;
								}

								YTR edgeInfo = data.S(sameEdge);

								if (edgeInfo != null) {
									if (edgeInfo.AR) {
										upperPort = System.Math.Min(upperPort, portX);
									} else {
										lowerPort = System.Math.Min(lowerPort, portX);
									}
								}
							}
						}

						if (lowerPort != double.MaxValue) {
							if (lowerBorder != null) {
								// The node must follow the pending border by the spacing minus its
								// port coordinate, at least 0. For example, spacing 10 and port -4
								// give 14, while port 15 gives 0.
								AddConstraint(
									nodeMap[lowerBorder.Z],
									aux,
									System.Math.Max(
										0.0,
										GetSpacing(graph, layer, lowerBorder, null, portOffsets) - lowerPort
									),
									0,
									auxGraph,
									weights,
									lengths
								);

								lowerBorder = null;
							}

							lowerRun = node;
						}

						if (upperPort != double.MaxValue) {
							if (upperBorder != null) {
								AddConstraint(
									nodeMap[upperBorder.Z],
									aux,
									System.Math.Max(
										0.0,
										GetSpacing(graph, layer, upperBorder, null, portOffsets) - upperPort
									),
									0,
									auxGraph,
									weights,
									lengths
								);

								upperBorder = null;
							}

							upperRun = node;
						}
					}

					if (info.AR == EIR.Z) {
						bool upper;

						// The side comes from the first same-layer edge's YTR.AR when VR is 0
						// (upper when there is none), otherwise from whether JR is positive.
						if (node.VR == 0) {
							GRR sameLayer = info.P;

							if (sameLayer != null) {
								OXR sameEdge = (OXR) sameLayer.M;

								YTR edgeInfo = layoutData.S(sameEdge);

								upper = edgeInfo.AR;
							} else {
								upper = true;
							}
						} else {
							upper = node.JR > 0;
						}

						if (upper) {
							if (upperRun != null) {
								// reach is the largest port coordinate on this side of the last
								// run node; the border must lie beyond it by the spacing.
								double reach = double.MinValue;

								for (OXR inEdge = upperRun.KR; inEdge != null; inEdge = inEdge.LR) {
									reach = System.Math.Max(reach, graph.CL(inEdge).T.R);
								}

								for (GRR sameCell = data.U(upperRun).P; sameCell != null; sameCell = sameCell.U()) {
									OXR sameEdge = (OXR) sameCell.M;
									double portX;

									if ((object) sameEdge.Q == (object) upperRun) {
										portX = graph.CL(sameEdge).J.R;
									} else {
										portX = graph.CL(sameEdge).T.R;
									}

									YTR edgeInfo = data.S(sameEdge);

									if (edgeInfo != null && edgeInfo.AR) {
										reach = System.Math.Max(reach, portX);
									}
								}

								AddConstraint(
									nodeMap[upperRun.Z],
									aux,
									System.Math.Max(
										0.0,
										reach + GetSpacing(graph, layer, null, node, portOffsets)
									),
									0,
									auxGraph,
									weights,
									lengths
								);
							}

							if (openUpperGroups.Count > 0) {
								VAR group = (VAR) openUpperGroups.UA(openUpperGroups.Count - 1);

								// Only the innermost group gets the half-spacing constraint; the
								// list is then cleared, so outer groups get none from this node.
								openUpperGroups.Clear();

								VAR groupStart = (VAR) groupStarts.K(group);

								AddConstraint(
									groupStart,
									aux,
									GetSpacing(graph, layer, null, node, portOffsets) * 0.5,
									0,
									auxGraph,
									weights,
									lengths
								);
							}

							if (upperBorder != null) {
								AddConstraint(
									nodeMap[upperBorder.Z],
									aux,
									GetSpacing(graph, layer, upperBorder, node, portOffsets),
									0,
									auxGraph,
									weights,
									lengths
								);
							}

							upperBorder = node;
							upperRun = null;
						} else {
							if (lowerRun != null) {
								double reach = double.MinValue;

								for (OXR outEdge = lowerRun.OR; outEdge != null; outEdge = outEdge.AR) {
									reach = System.Math.Max(reach, graph.CL(outEdge).J.R);
								}

								for (GRR sameCell = data.U(lowerRun).P; sameCell != null; sameCell = sameCell.U()) {
									OXR sameEdge = (OXR) sameCell.M;
									double portX;

									if ((object) sameEdge.Q == (object) lowerRun) {
										portX = graph.CL(sameEdge).J.R;
									} else {
										portX = graph.CL(sameEdge).T.R;
									}

									YTR edgeInfo = data.S(sameEdge);

									if (edgeInfo != null && !edgeInfo.AR) {
										reach = System.Math.Max(reach, portX);
									}
								}

								AddConstraint(
									nodeMap[lowerRun.Z],
									aux,
									System.Math.Max(
										0.0,
										reach + GetSpacing(graph, layer, null, node, portOffsets)
									),
									0,
									auxGraph,
									weights,
									lengths
								);
							}

							if (openLowerGroups.Count > 0) {
								VAR group = (VAR) openLowerGroups.UA(openLowerGroups.Count - 1);

								openLowerGroups.Clear();

								VAR groupStart = (VAR) groupStarts.K(group);

								AddConstraint(
									groupStart,
									aux,
									GetSpacing(graph, layer, null, node, portOffsets) * 0.5,
									0,
									auxGraph,
									weights,
									lengths
								);
							}

							if (lowerBorder != null) {
								AddConstraint(
									nodeMap[lowerBorder.Z],
									aux,
									GetSpacing(graph, layer, lowerBorder, node, portOffsets),
									0,
									auxGraph,
									weights,
									lengths
								);
							}

							lowerBorder = node;
							lowerRun = null;
						}
					} else if (previousNode == null) {
						// The first ordinary node of a layer starts after its lane's left
						// separator, or after leftBorder, by spacing plus half its RS, plus the
						// lane's XR when a separator is used.
						if (laneStart[id] > 0) {
							AddConstraint(
								laneSeparators[laneStart[id] - 1],
								aux,
								GetSpacing(graph, layer, null, node, portOffsets) + graph.RS(node) * 0.5 + laneLeft[laneStart[id]],
								0,
								auxGraph,
								weights,
								lengths
							);
						} else {
							AddConstraint(
								leftBorder,
								aux,
								GetSpacing(graph, layer, null, node, portOffsets) + graph.RS(node) * 0.5,
								0,
								auxGraph,
								weights,
								lengths
							);
						}
					} else {
						int lane = laneStart[node.Z];
						int previousLane = laneStart[previousNode.Z];

						// Without lanes every laneStart is -1, so this branch never runs and the
						// null laneSeparators is not read.
						if (previousLane != lane) {
							if (lane > 0 && lane <= laneSeparators.Length) {
								AddConstraint(
									laneSeparators[lane - 1],
									aux,
									GetSpacing(graph, layer, null, node, portOffsets) + laneLeft[lane] + graph.RS(node) * 0.5,
									0,
									auxGraph,
									weights,
									lengths
								);
							}

							int previousLaneEnd = laneEnd[previousNode.Z];

							if (previousLaneEnd >= 0 && previousLaneEnd < laneSeparators.Length) {
								AddConstraint(
									previousAux,
									laneSeparators[previousLaneEnd],
									GetSpacing(graph, layer, previousNode, null, portOffsets) + laneRight[previousLaneEnd] + graph.RS(previousNode) * 0.5,
									0,
									auxGraph,
									weights,
									lengths
								);
							}
						}
					}

					// EIR.S and EIR.U nodes line up in an upper and a lower chain. Each follows
					// the previous node of its chain, with weight 1 when both share an owner, or
					// else follows previousAux.
					if (info.AR == EIR.S || info.AR == EIR.U) {
						if (info.AR != EIR.Z) {
							owner = info.O;
						} else {
							owner = regularNode;
						}

						bool upper;

						if (info.AR == EIR.S || info.AR == EIR.Z) {
							upper = node.JR > 0;
						} else {
							upper = data.S(info.T).AR;
						}

						if (upper) {
							if (upperAux != null) {
								AddConstraint(
									upperAux,
									aux,
									GetSpacing(graph, layer, upperNode, node, portOffsets),
									(object) upperOwner == (object) owner ? 1 : 0,
									auxGraph,
									weights,
									lengths
								);
							} else if (previousAux != null) {
								AddConstraint(
									previousAux,
									aux,
									graph.RS(previousNode) * 0.5 + GetSpacing(graph, layer, previousNode, node, portOffsets),
									(object) previousNode == (object) owner ? 1 : 0,
									auxGraph,
									weights,
									lengths
								);
							}

							upperReach = System.Math.Max(upperReach, graph.BL(node));

							// Crosses to the other chain when its last node has another owner and
							// the smallest BL seen there is not past this node; lowerReach is then
							// reset so the next upper node does not add it again.
							if (lowerAux != null && (object) lowerOwner != (object) owner && lowerReach <= graph.BL(node)) {
								AddConstraint(lowerAux, aux, GetSpacing(graph, layer, lowerNode, node, portOffsets), 0, auxGraph, weights, lengths);

								lowerReach = double.MaxValue;
							}

							if (info.AR != EIR.Z) {
								upperOwner = owner;
							}

							upperNode = node;
							upperInfo = info;
							upperAux = aux;
						} else {
							if (lowerAux != null) {
								AddConstraint(
									lowerAux,
									aux,
									GetSpacing(graph, layer, lowerNode, node, portOffsets),
									(object) lowerOwner == (object) owner ? 1 : 0,
									auxGraph,
									weights,
									lengths
								);
							} else if (previousAux != null) {
								AddConstraint(
									previousAux,
									aux,
									graph.RS(previousNode) * 0.5 + GetSpacing(graph, layer, previousNode, node, portOffsets),
									(object) previousNode == (object) owner ? 1 : 0,
									auxGraph,
									weights,
									lengths
								);
							}

							lowerReach = System.Math.Min(lowerReach, graph.BL(node));

							if (upperAux != null && (object) upperOwner != (object) owner && upperReach >= graph.BL(node)) {
								AddConstraint(upperAux, aux, GetSpacing(graph, layer, upperNode, node, portOffsets), 0, auxGraph, weights, lengths);

								upperReach = double.MinValue;
							}

							lowerNode = node;
							lowerAux = aux;
							lowerInfo = info;

							if (info.AR != EIR.Z) {
								lowerOwner = owner;
							}
						}
					} else if (info.AR != EIR.Z) {
						// An ordinary node closes both chains. It follows each chain's last node,
						// with weight 1 only if that node's owner is this node, and then the chain
						// state is cleared.
						if (lowerAux != null) {
							AddConstraint(
								lowerAux,
								aux,
								graph.RS(node) * 0.5 + GetSpacing(graph, layer, lowerNode, node, portOffsets),
								lowerInfo.AR == EIR.Z || (object) lowerInfo.O != (object) node ? 0 : 1,
								auxGraph,
								weights,
								lengths
							);

							lowerReach = double.MaxValue;

							lowerAux = null;
							lowerInfo = null;
							lowerNode = null;
							lowerOwner = null;
						}

						if (upperAux != null) {
							AddConstraint(
								upperAux,
								aux,
								graph.RS(node) * 0.5 + GetSpacing(graph, layer, upperNode, node, portOffsets),
								upperInfo.AR == EIR.Z || (object) upperInfo.O != (object) node ? 0 : 1,
								auxGraph,
								weights,
								lengths
							);

							upperReach = double.MinValue;

							upperAux = null;
							upperInfo = null;
							upperNode = null;
							upperOwner = null;
						}

						if (previousAux != null) {
							// Adjacent ordinary nodes keep half of both RS plus spacing apart. For
							// example, RS 30 and 20 with spacing 10 need 35.
							AddConstraint(
								previousAux,
								aux,
								0.5 * (graph.RS(previousNode) + graph.RS(node)) + GetSpacing(graph, layer, previousNode, node, portOffsets),
								0,
								auxGraph,
								weights,
								lengths
							);
						}

						if ((sbyte) info.AR == 0) {
							// Nodes whose AR is 0 also follow the previous such node when an
							// ordinary node of another kind sits between them.
							if (regularAux != null && (object) regularAux != (object) previousAux) {
								AddConstraint(
									regularAux,
									aux,
									0.5 * (graph.RS(regularNode) + graph.RS(node)) + GetSpacing(graph, layer, regularNode, node, portOffsets),
									0,
									auxGraph,
									weights,
									lengths
								);
							}

							regularAux = aux;
							regularNode = node;
						}

						if (info.AR == EIR.F) {
							VAR group = info.O;
							VAR groupStart = (VAR) groupStarts.K(group);
							VAR groupEnd = (VAR) groupEnds.K(group);

							// One start-to-end edge per group pair across all layers; MA prevents
							// a second one, and groupEdges keeps it for later weighting.
							if (!auxGraph.MA(groupStart, groupEnd)) {
								groupEdges.K(
									AddConstraint(
										groupStart,
										groupEnd,
										GetSpacing(graph, layer, (VAR) groupStartNodes.K(group), node, portOffsets),
										0,
										auxGraph,
										weights,
										lengths
									)
								);
							}
						}

						previousAux = aux;
						previousNode = node;
					}

					if (info.AR == EIR.U) {
						OXR sameLayerEdge = info.T;

						if (proxies.O(sameLayerEdge)) {
							ProxyPair pair = (ProxyPair) proxies.K(sameLayerEdge);
							VAR left = pair.Left;

							// A side without a proxy falls back to the edge's end with the smaller
							// (left) or larger (right) F.
							if (left == null) {
								int sourceOrder = layoutData.U(sameLayerEdge.Q).F;
								int targetOrder = layoutData.U(sameLayerEdge.P).F;

								if (sourceOrder < targetOrder) {
									left = sameLayerEdge.Q;
								} else {
									left = sameLayerEdge.P;
								}
							}

							VAR right = pair.Right;

							if (right == null) {
								int sourceOrder = layoutData.U(sameLayerEdge.Q).F;
								int targetOrder = layoutData.U(sameLayerEdge.P).F;

								if (sourceOrder > targetOrder) {
									right = sameLayerEdge.Q;
								} else {
									right = sameLayerEdge.P;
								}
							}

							VAR rightAux = nodeMap[right.Z];
							VAR leftAux = nodeMap[left.Z];

							if (rightAux != null && leftAux != null) {
								double distance =
									GetSpacing(graph, layer, left, right, portOffsets) + (graph.RS(left) + graph.RS(right)) * 0.5;

								AddConstraint(leftAux, rightAux, distance, 1, auxGraph, weights, lengths);
							}
						} else {
							throw new Exception("Proxy must have a same layer edge");
						}
					} else if (info.H() > 0) {
						for (GRR sameCell = info.P; sameCell != null; sameCell = sameCell.U()) {
							OXR sameEdge = (OXR) sameCell.M;

							if (proxies.O(sameEdge) && ((ProxyPair) proxies.K(sameEdge)).Left != null) {
								continue;
							}

							VAR other = sameEdge.H(node);
							VAR nodeAux = nodeMap[node.Z];
							VAR otherAux = nodeMap[other.Z];

							if (proxies.O(sameEdge)) {
								ProxyPair pair = (ProxyPair) proxies.K(sameEdge);
								VAR proxy = pair.Left;

								if (proxy != null) {
									otherAux = nodeMap[proxy.Z];
									other = proxy;
								}
							}

							if (nodeAux != null && otherAux != null) {
								double nodeWidth = graph.RS(node);
								double otherWidth = graph.RS(other);

								AddConstraint(
									otherAux,
									nodeAux,
									GetSpacing(graph, layer, other, node, portOffsets) + nodeWidth * 0.5 + otherWidth * 0.5,
									1,
									auxGraph,
									weights,
									lengths
								);

								sameLayerCount++;
							}
						}
					}
				}

				// A proxy whose partner is an EIR.Z node is ordered against it by their F values
				// with weight 1.
				IRR proxyIterator = proxyNodes.EA();

				while (proxyIterator.Q) {
					VAR proxyNode = proxyIterator.IR;
					QTR proxyInfo = layoutData.U(proxyNode);
					VAR proxyOwner = proxyInfo.O;
					OXR proxyEdge = proxyInfo.T;

					if (proxyEdge != null) {
						VAR partner = proxyEdge.H(proxyOwner);
						QTR partnerInfo = layoutData.U(partner);
						QTR ownerInfo = layoutData.U(proxyOwner);

						if (partnerInfo.AR == EIR.Z) {
							VAR partnerAux = nodeMap[partner.Z];
							VAR proxyAux = nodeMap[proxyNode.Z];

							if (partnerInfo.F < ownerInfo.F) {
								AddConstraint(partnerAux, proxyAux, GetSpacing(graph, layer, partner, proxyNode, portOffsets), 1, auxGraph, weights, lengths);
							} else {
								AddConstraint(proxyAux, partnerAux, GetSpacing(graph, layer, proxyNode, partner, portOffsets), 1, auxGraph, weights, lengths);
							}
						}
					}

					proxyIterator.P();
				}

				// The last ordinary node must end before rightBorder and, if it has a lane, before
				// that lane's right separator.
				if (previousNode != null) {
					AddConstraint(
						previousAux,
						rightBorder,
						GetSpacing(graph, layer, previousNode, null, portOffsets) + graph.RS(previousNode) * 0.5,
						0,
						auxGraph,
						weights,
						lengths
					);

					int lastId = previousNode.Z;

					if (laneEnd[lastId] >= 0 && laneEnd[lastId] < laneSeparators.Length) {
						AddConstraint(
							previousAux,
							laneSeparators[laneEnd[lastId]],
							GetSpacing(graph, layer, previousNode, null, portOffsets) + laneRight[laneEnd[lastId]] + graph.RS(previousNode) * 0.5,
							0,
							auxGraph,
							weights,
							lengths
						);
					}
				}
			}

			int[] edgeWeights = new int[graph.AA];

			System.Collections.IComparer byTargetOrder = new MKR.TargetOrderComparer(this);

			IRR outIterator = graph.CA();

			while (outIterator.Q) {
				// Edges whose ends share an auxiliary node keep weight 0 and get no dummy later.
				// Otherwise the base weight is 40, an unrelaxed bend-to-bend edge gets bendWeight,
				// and a bend source alone adds 1.
				bool oddOutDegree = (outIterator.IR.TR & 1) == 1;

				if (oddOutDegree) {
					outIterator.IR.RA(byTargetOrder);
				}

				// With an odd count the OR chain has RA applied using TargetOrderComparer and
				// ranks run from -TR/2, so the middle edge has rank 0 and gets 4 * baseEdgeWeight
				// more. For example, 3 edges get ranks -1, 0, 1. An even count gets no bonus.
				int rank = -outIterator.IR.TR / 2;
				OXR edge = outIterator.IR.OR;

				while (edge != null) {
					int edgeId = edge.Z;

					VAR sourceAux = nodeMap[edge.Q.Z];
					VAR targetAux = nodeMap[edge.P.Z];

					if ((object) sourceAux != (object) targetAux) {
						int weight = baseEdgeWeight;

						if (!relaxedEdges.K(edge)) {
							bool sourceIsBend = MKR.IsBendNode(data, edge.Q);
							bool targetIsBend = MKR.IsBendNode(data, edge.P);

							if (sourceIsBend && targetIsBend) {
								weight = bendWeight;
							} else if (sourceIsBend) {
								weight++;
							}
						}

						if (oddOutDegree && rank == 0) {
							weight += baseEdgeWeight * 4;
						}

						edgeWeights[edgeId] = weight;
					}

					edge = edge.AR;
					rank++;
				}

				outIterator.P();
			}

			System.Collections.IComparer bySourceOrder = new MKR.SourceOrderComparer(this);

			IRR inIterator = graph.CA();

			while (inIterator.Q) {
				// Same median bonus for the middle KR edge of a node with an odd JR.
				bool oddInDegree = (inIterator.IR.JR & 1) == 1;

				if (oddInDegree) {
					inIterator.IR.XA(bySourceOrder);

					int rank = -inIterator.IR.JR / 2;
					OXR edge = inIterator.IR.KR;

					while (edge != null) {
						VAR sourceAux = nodeMap[edge.Q.Z];
						VAR targetAux = nodeMap[edge.P.Z];

						if ((object) sourceAux != (object) targetAux && rank == 0) {
							int edgeId = edge.Z;

							edgeWeights[edgeId] += baseEdgeWeight * 4;
						}

						edge = edge.LR;
						rank++;
					}
				}

				inIterator.P();
			}

			PXR weightIterator = graph.GA();

			while (weightIterator.Q) {
				OXR edge = weightIterator.UR;
				int edgeId = edge.Z;

				double weight = edgeWeights[edgeId];
				double originalWeight = weight;

				// Damps weights at busy nodes by 0.1 per extra edge, at most 0.8. For example, TR
				// + JR of 6 multiplies by 0.6.
				weight = weight * (1.0 - 0.1 * System.Math.Min(8, edge.Q.TR + edge.P.JR - 2));

				if (relaxedEdges.K(edge)) {
					double factor = 1.0;

					if (XA) {
						OXR originalEdge = layoutData.S(edge).O;

						VAR source;
						VAR target;

						if (originalEdge != null) {
							source = originalEdge.Q;
							target = originalEdge.P;
						} else {
							source = edge.Q;
							target = edge.P;
						}

						QTR sourceInfo = layoutData.U(source);
						QTR targetInfo = layoutData.U(target);

						if (sourceInfo != null && targetInfo != null) {
							// For example, 5 layers and ends 2 layers apart give factor 0.5, so a
							// relaxed edge keeps a quarter of its weight.
							factor = (double) System.Math.Abs(targetInfo.K - sourceInfo.K) / (double) (layers.V() - 1);
						}
					}

					weight = weight * (0.5 * factor);
				}

				if (MKR.IsBendNode(layoutData, edge.Q) && weight > 0) {
					weight = weight + 2.0;
				}

				// A positive weight never drops below 1 after rounding, so only edges that began
				// at 0 stay at 0.
				if (originalWeight > 0) {
					originalWeight = System.Math.Max(1.0, weight);
					edgeWeights[edgeId] = DOL.R(originalWeight);
				} else {
					edgeWeights[edgeId] = DOL.R(0.0);
				}

				weightIterator.P();
			}

			if (laneSeparators != null) {
				PXR edges = graph.GA();

				while (edges.Q) {
					OXR edge = edges.UR;
					int sourceId = edge.Q.Z;
					int targetId = edge.P.Z;

					bool crossesLanes = laneStart[sourceId] >= 0 && laneStart[targetId] >= 0 && (laneStart[sourceId] > laneEnd[targetId] || laneStart[targetId] > laneEnd[sourceId]);

					if (crossesLanes) {
						// The int cast truncates; for example, 41 with factor 0.5 gives 20.
						edgeWeights[edge.Z] = (int) (edgeWeights[edge.Z] * laneCrossingFactor);
					}

					edges.P();
				}
			}

			// Records each dummy edge's conflict bonus so that group policy 1 can leave it out of
			// the total.
			NXR extraWeights = UZL.W();

			for (int layerIndex = 0; layerIndex < layers.V(); layerIndex++) {
				YXR layerEdges = new YXR();

				for (GRR cell = layers.W(layerIndex).O.WR; cell != null; cell = cell.U()) {
					VAR node = (VAR) cell.M;

					for (OXR edge = node.OR; edge != null; edge = edge.AR) {
						int edgeId = edge.Z;
						int weight = edgeWeights[edgeId];

						if (weight <= 0) {
							continue;
						}

						layerEdges.K(edge);

						VAR sourceAux = nodeMap[edge.Q.Z];
						VAR targetAux = nodeMap[edge.P.Z];

						if ((object) sourceAux == (object) targetAux) {
							continue;
						}

						// Each weighted edge becomes a dummy node with two edges of that weight to
						// its source and target auxiliary nodes. The scaled difference between
						// FS(edge).U and DS(edge).U goes on the edge toward the end with the
						// smaller value. For example, 2 and -1 give toTarget 7560 and toSource 0.
						VAR dummy = auxGraph.KR();

						edgeDummies[edgeId] = dummy;

						OXR toSource = auxGraph.GR(dummy, sourceAux);
						OXR toTarget = auxGraph.GR(dummy, targetAux);

						weights.P(toSource, weight);
						weights.P(toTarget, weight);

						double sourceOffset = (double) Scale * graph.FS(edge).U;
						double targetOffset = (double) Scale * graph.DS(edge).U;

						if (sourceOffset > targetOffset) {
							int difference = DOL.R(DOL.J(sourceOffset - targetOffset));

							lengths.P(toSource, 0);
							lengths.P(toTarget, difference);
						} else {
							int difference = DOL.R(DOL.J(targetOffset - sourceOffset));

							lengths.P(toSource, difference);
							lengths.P(toTarget, 0);
						}
					}
				}

				if (alignmentMap == null && alignWithMap == null) {
					if (useCrossingHeuristic) {
						YXR conflictEdges = FindConflictingEdges(layerEdges, criticalEdges);

						PXR conflicts = conflictEdges.ZA();

						while (conflicts.Q) {
							OXR edge = conflicts.UR;

							QTR sourceInfo = layoutData.U(edge.Q);
							QTR targetInfo = layoutData.U(edge.P);

							bool bothSpecial = (sbyte) sourceInfo.AR != 0 && targetInfo.AR != EIR.R;
							bool touchesFixed = sourceInfo.AR == EIR.I || targetInfo.AR == EIR.V;
							// The bonus is 100000 when the source's AR is nonzero, the target is
							// not EIR.R, and neither end is EIR.I/EIR.V as tested. Otherwise it is
							// WeightThreshold with lanes or 10000 without.
							int extra = bothSpecial && !touchesFixed ? 100000 : (laneCount > 0 ? MKR.WeightThreshold : 10000);

							PXR dummyEdges = edgeDummies[edge.Z].DR();

							while (dummyEdges.Q) {
								OXR dummyEdge = dummyEdges.UR;

								int weight = weights.F(dummyEdge) + extra;

								extraWeights.P(dummyEdge, extra);
								weights.P(dummyEdge, weight);

								dummyEdges.P();
							}

							conflicts.P();
						}
					}
				}
			}

			edgeWeights = null;

			if (anchorFixedNodes) {
				if (hasFixedNodes) {
					fixedAnchor = auxGraph.KR();

					int anchorWeight = fixedNodeWeight;

					IRR nodes = graph.CA();

					while (nodes.Q) {
						VAR node = nodes.IR;

						if (PR(graph, data, node, false)) {
							VAR nodeAux = nodeMap[node.Z];
							// The scaled PL goes on the node side when positive and on the anchor
							// side otherwise. For example, PL 3 gives toNode 7560 and PL -2 gives
							// toAnchor 5040.
							VAR dummy = auxGraph.KR();
							OXR toAnchor = auxGraph.GR(dummy, fixedAnchor);
							OXR toNode = auxGraph.GR(dummy, nodeAux);

							weights.P(toAnchor, anchorWeight);
							weights.P(toNode, anchorWeight);

							double nodeOffset = (double) Scale * graph.PL(node);
							double anchorOffset = 0.0;

							if (nodeOffset > anchorOffset) {
								int difference = DOL.R(DOL.J(nodeOffset - anchorOffset));

								lengths.P(toAnchor, 0);
								lengths.P(toNode, difference);
							} else {
								int difference = DOL.R(DOL.J(anchorOffset - nodeOffset));

								lengths.P(toAnchor, difference);
								lengths.P(toNode, 0);
							}
						}

						nodes.P();
					}
				}
			}

			if (groupCompactionPolicy == 1) {
				int totalWeight = 0;

				PXR auxEdges = auxGraph.GA();

				while (auxEdges.Q) {
					OXR auxEdge = auxEdges.UR;
					// A zero weight counts as 1, so the total is at least the number of auxiliary
					// edges.
					int weight = weights.F(auxEdge) - extraWeights.F(auxEdge);

					totalWeight += weight == 0 ? 1 : weight;

					auxEdges.P();
				}

				PXR groupIterator = groupEdges.ZA();

				while (groupIterator.Q) {
					OXR groupEdge = groupIterator.UR;

					weights.P(groupEdge, 2 * totalWeight);

					groupIterator.P();
				}
			} else {
				PXR groupIterator = groupEdges.ZA();

				while (groupIterator.Q) {
					OXR groupEdge = groupIterator.UR;

					weights.P(groupEdge, 1);

					groupIterator.P();
				}
			}

			int maxWeight = 0;

			PXR weightCursor = auxGraph.GA();

			while (weightCursor.Q) {
				OXR auxEdge = weightCursor.UR;

				maxWeight = System.Math.Max(maxWeight, weights.F(auxEdge));

				weightCursor.P();
			}

			if (maxWeight > MaximumWeight) {
				// maxWeight is above 20000 here, so the divisor is at least 1. For example,
				// maxWeight 100000 gives divisor 5, turning 16000 into 4200 while weights below
				// 1000 stay unchanged.
				int divisor = maxWeight / 19000;

				PXR auxEdges = auxGraph.GA();

				while (auxEdges.Q) {
					OXR auxEdge = auxEdges.UR;

					int weight = weights.F(auxEdge);

					if (weight >= MKR.WeightThreshold) {
						weights.P(auxEdge, (weight / divisor) + MKR.WeightThreshold);
					}

					auxEdges.P();
				}
			}

			double scale;

			if (twoPassBalancing) {
				int[] forward = new int[auxGraph.XA];

				// The time budget is what is left of maximumDuration since startTime.
				long remaining = maximumDuration - DOL.U() + startTime;

				BAR.R(auxGraph, UZL.R(forward), weights, lengths, remaining);

				if (fixedAnchor != null) {
					// shift brings the anchor's solved position to 0 before PR nodes are moved to
					// their PL.
					int shift = -forward[fixedAnchor.Z];

					AdjustFixedNodes(graph, layers, data, shift, forward, nodeMap);
				}

				int[] backward = new int[auxGraph.XA];

				PXR auxEdges = auxGraph.GA();

				while (auxEdges.Q) {
					// The second pass first applies auxGraph.PR to every auxiliary edge, then
					// applies it again to each dummy's two KR edges and swaps their lengths.
					auxGraph.PR(auxEdges.UR);

					auxEdges.P();
				}

				for (int i = 0; i < edgeDummies.Length; i++) {
					VAR dummy = edgeDummies[i];

					if (dummy != null) {
						OXR first = dummy.KR;
						OXR second = first.LR;

						auxGraph.PR(first);
						auxGraph.PR(second);

						int firstLength = lengths.F(first);
						int secondLength = lengths.F(second);

						lengths.P(first, secondLength);
						lengths.P(second, firstLength);
					}
				}

				remaining = maximumDuration - DOL.U() + startTime;

				BAR.R(auxGraph, UZL.R(backward), weights, lengths, remaining);

				for (int i = 0; i < backward.Length; i++) {
					int value = backward[i];

					// Negating the second result before adding it to the first gives positions on
					// the same scale, hence the division by 2 * Scale below.
					backward[i] = -value;
				}

				if (fixedAnchor != null) {
					int shift = -backward[fixedAnchor.Z];

					AdjustFixedNodes(graph, layers, data, shift, backward, nodeMap);
				}

				int offset;

				if (fixedAnchor != null) {
					// With an anchor the sum at the anchor is moved to 0; otherwise the smallest
					// position minus length over leftBorder's KR edges is moved to 0.
					offset = -(forward[fixedAnchor.Z] + backward[fixedAnchor.Z]);
				} else {
					int minForward = int.MaxValue;
					int minBackward = int.MaxValue;

					if (leftBorder.JR > 0) {
						for (OXR edge = leftBorder.KR; edge != null; edge = edge.LR) {
							int sourceId = edge.Q.Z;
							int length = lengths.F(edge);

							minForward = System.Math.Min(minForward, forward[sourceId] - length);
							minBackward = System.Math.Min(minBackward, backward[sourceId] - length);
						}

						offset = -(minForward + minBackward);
					} else {
						offset = 0;
					}
				}

				scale = 1.0 / (2.0 * Scale);

				IRR nodes = graph.CA();

				while (nodes.Q) {
					VAR node = nodes.IR;
					int auxId = nodeMap[node.Z].Z;

					if (fixedAnchor == null || !PR(graph, data, node, false)) {
						// For example, forward 5040, backward 2520 and offset 0 give 7560 / 5040 =
						// 1.5 minus the node's port offset. PR nodes keep their x when an anchor
						// exists.
						graph.US(
							node,
							((forward[auxId] + backward[auxId] + offset) * scale) - portOffsets.G(node),
							graph.BL(node)
						);
					}

					nodes.P();
				}

				if (laneSeparators != null) {
					// laneLeft and laneRight held per-lane maxima and now receive x bounds. Lane 0
					// starts at the left border minus its XR, each separator ends one lane and
					// starts the next, and the last lane adds the right border's x to its RR.
					laneLeft[0] = (forward[leftBorder.Z] + backward[leftBorder.Z] + offset) * scale - laneLeft[0];

					for (int i = 0; i < laneSeparators.Length; i++) {
						int separatorId = laneSeparators[i].Z;

						laneRight[i] = (forward[separatorId] + backward[separatorId] + offset) * scale;

						if (i == 0) {
							continue;
						}

						laneLeft[i] = laneRight[i - 1];
					}

					if (laneSeparators.Length > 0) {
						laneLeft[laneSeparators.Length] = laneRight[laneSeparators.Length - 1];
					}

					laneRight[laneSeparators.Length] = laneRight[laneSeparators.Length] + (forward[rightBorder.Z] + backward[rightBorder.Z] + offset) * scale;
				}
			} else {
				int[] positions = new int[auxGraph.XA];
				long remaining = maximumDuration - DOL.U() + startTime;

				int offset;

				BAR.R(auxGraph, UZL.R(positions), weights, lengths, remaining);

				scale = 1.0 / Scale;

				if (fixedAnchor != null) {
					// The anchor's position becomes 0, so PR nodes are measured against the same
					// origin as their PL.
					offset = -positions[fixedAnchor.Z];

					AdjustFixedNodes(graph, layers, data, offset, positions, nodeMap);
				} else {
					int minPosition = int.MaxValue;

					if (leftBorder.TR > 0) {
						for (OXR edge = leftBorder.OR; edge != null; edge = edge.AR) {
							int targetId = edge.P.Z;
							int length = lengths.F(edge);

							// Without an anchor, the smallest target position minus length over
							// leftBorder's OR edges is moved to 0. For example, a single edge to
							// position 5040 with length 2520 gives offset -2520.
							minPosition = System.Math.Min(minPosition, (positions[targetId] - length));
						}

						offset = -minPosition;
					} else {
						offset = 0;
					}
				}

				IRR nodes = graph.CA();

				while (nodes.Q) {
					VAR node = nodes.IR;

					if (fixedAnchor == null || !PR(graph, data, node, false)) {
						VAR aux = nodeMap[node.Z];
						int position = positions[aux.Z];

						graph.US(
							node,
							((offset + position) * scale) - portOffsets.G(node),
							graph.BL(node)
						);
					}

					nodes.P();
				}

				if (TR) {
					FXR portTasks = new FXR();
					IRR taskNodes = graph.CA();

					while (taskNodes.Q) {
						VAR node = taskNodes.IR;

						if ((sbyte) layoutData.U(node).AR == 0) {
							// Two tasks per node whose AR is 0, with Degree JR for the incoming
							// side and TR for the outgoing side; they run in ascending Degree
							// order.
							portTasks.K(new MKR.PortTask(node, false, node.JR));
							portTasks.K(new MKR.PortTask(node, true, node.TR));
						}

						taskNodes.P();
					}

					portTasks.XA(new MKR.PortTaskComparer());

					ZY tasks = portTasks.QR();

					while (tasks.Q) {
						MKR.PortTask task = (MKR.PortTask) tasks.AR;

						DistributeNodePorts(task.Node, graph, layoutData, 0.5, task.Outgoing);
						tasks.P();
					}
				}

				if (laneSeparators != null) {
					laneLeft[0] = (positions[leftBorder.Z] + offset) * scale - laneLeft[0];

					for (int i = 0; i < laneSeparators.Length; i++) {
						int separatorId = laneSeparators[i].Z;

						laneRight[i] = (positions[separatorId] + offset) * scale;

						if (i == 0) {
							continue;
						}

						laneLeft[i] = laneRight[i - 1];
					}

					if (laneSeparators.Length > 0) {
						laneLeft[laneSeparators.Length] = laneRight[laneSeparators.Length - 1];
					}

					laneRight[laneSeparators.Length] = laneRight[laneSeparators.Length] + (positions[rightBorder.Z] + offset) * scale;
				}
			}

			if (laneSeparators != null) {
				for (int layerIndex = 0; layerIndex < layers.V(); layerIndex++) {
					int position = 0;

					for (GRR cell = layers.W(layerIndex).O.WR; cell != null; cell = cell.U()) {
						VAR node = (VAR) cell.M;
						int id = node.Z;

						positionInLayer[id] = position++;

						VKR lane = layoutData.U(node).V;

						if (lane != null) {
							int laneIndex = lane.IR;

							// Writes each lane's left bound and width.
							lane.AR(laneLeft[laneIndex]);
							lane.SR(laneRight[laneIndex] - laneLeft[laneIndex]);
						}
					}
				}
			}

			GN.XR(auxGraph);
			// Clearing these fields ends the window in which HR, NR and the comparers can run.
			layoutData = null;
			spacingProvider = null;
		}

		/// <summary>
		/// Gives each DTR.BVR node its 0-based position in its layer; the index counts every node,
		/// including skipped ones.
		/// </summary>
		virtual internal void HR(HTR layers) {
			for (int layerIndex = 0; layerIndex < layers.V(); layerIndex++) {
				NTR layer = layers.W(layerIndex);

				int index = 0;

				for (GRR cell = layer.O.WR; cell != null; cell = cell.U(), index++) {
					VAR node = (VAR) cell.M;

					QTR info = layoutData.U(node);

					if (!(info is DTR.BVR)) {
						continue;
					}

					DTR.BVR border = (DTR.BVR) info;

					border.L(index);
				}
			}
		}

		/// <summary>
		/// Builds a conflict graph with one node per non-excluded edge. Two edges conflict when
		/// they share a source or a target whose AR is nonzero, or when they cross; shared-end
		/// pairs get a new edge only when first.NR(second) is null. The edges of the node set
		/// returned by ORR.L are kept, except, with YR set, those touching EIR.I sources or EIR.V
		/// targets.
		/// </summary>
		private YXR FindConflictingEdges(YXR edges, BXR excluded) {
			Graph conflicts = new Graph();

			COL sourceSet = new COL();
			TAR sources = new TAR();

			COL targetSet = new COL();
			TAR targets = new TAR();

			NXR edgeToNode = UZL.W();

			KRR nodeToEdge = UZL.S();

			for (PXR cursor = edges.ZA(); cursor.Q; cursor.P()) {
				OXR edge = cursor.UR;

				if (excluded.K(edge)) {
					continue;
				}

				if (sourceSet.K(edge.Q)) {
					sources.K(edge.Q);
				}

				if (targetSet.K(edge.P)) {
					targets.K(edge.P);
				}

				VAR conflictNode = conflicts.KR();

				edgeToNode.D(edge, conflictNode);
				nodeToEdge.D(conflictNode, edge);
			}

			IRR sourceIterator = sources.EA();

			while (sourceIterator.Q) {
				VAR source = sourceIterator.IR;

				QTR sourceInfo = layoutData.U(source);

				if ((sbyte) sourceInfo.AR != 0) {
					OXR[] outEdges = new YXR(source.QR()).BA();

					for (int i = 0; i < outEdges.Length; i++) {
						if (excluded.K(outEdges[i])) {
							continue;
						}

						VAR first = (VAR) edgeToNode.O(outEdges[i]);

						for (int j = i + 1; j < outEdges.Length; j++) {
							if (excluded.K(outEdges[j])) {
								continue;
							}

							VAR second = (VAR) edgeToNode.O(outEdges[j]);

							if (first.NR(second) == null) {
								conflicts.GR(first, second);
							}
						}
					}
				}

				sourceIterator.P();
			}

			IRR targetIterator = targets.EA();

			while (targetIterator.Q) {
				VAR target = targetIterator.IR;

				QTR targetInfo = layoutData.U(target);

				if ((sbyte) targetInfo.AR != 0) {
					OXR[] inEdges = new YXR(target.ZR()).BA();

					for (int i = 0; i < inEdges.Length; i++) {
						if (excluded.K(inEdges[i])) {
							continue;
						}

						VAR first = (VAR) edgeToNode.O(inEdges[i]);

						for (int j = i + 1; j < inEdges.Length; j++) {
							if (excluded.K(inEdges[j])) {
								continue;
							}

							VAR second = (VAR) edgeToNode.O(inEdges[j]);

							if (first.NR(second) == null) {
								conflicts.GR(first, second);
							}
						}
					}
				}

				targetIterator.P();
			}

			OXR[] allEdges = edges.BA();

			for (int i = 0; i < allEdges.Length; i++) {
				OXR first = allEdges[i];

				if (excluded.K(first)) {
					continue;
				}

				VAR firstNode = (VAR) edgeToNode.O(first);

				for (int j = i + 1; j < allEdges.Length; j++) {
					OXR second = allEdges[j];

					if (excluded.K(second)) {
						continue;
					}

					if (MKR.Crosses(first, second, layoutData)) {
						VAR secondNode = (VAR) edgeToNode.O(second);

						conflicts.GR(firstNode, secondNode);
					}
				}
			}

			YXR result = new YXR();

			TAR cover = ORR.L(conflicts);
			IRR coverIterator = cover.EA();

			while (coverIterator.Q) {
				OXR edge = (OXR) nodeToEdge.O(coverIterator.IR);

				QTR sourceInfo = layoutData.U(edge.Q);
				QTR targetInfo = layoutData.U(edge.P);

				if (!YR || sourceInfo.AR != EIR.I && targetInfo.AR != EIR.V) {
					result.K(edge);
				}

				coverIterator.P();
			}

			return result;
		}

		/// <summary>
		/// Throws unless both sources share K and both targets share K. Returns true only when
		/// sources and targets are in strictly opposite F order. For example, sources 1 and 3 with
		/// targets 4 and 2 cross. Edges sharing an end never count as crossing.
		/// </summary>
		private static bool Crosses(OXR first, OXR second, ETR data) {
			QTR firstSource = data.U(first.Q);
			QTR secondSource = data.U(second.Q);
			QTR firstTarget = data.U(first.P);
			QTR secondTarget = data.U(second.P);

			if (firstSource.K != secondSource.K) {
				throw new Exception("wrong input");
			}

			if (firstTarget.K != secondTarget.K) {
				throw new Exception("wrong input");
			}

			if (firstSource.F < secondSource.F && firstTarget.F > secondTarget.F) {
				return true;
			}

			if (firstSource.F <= secondSource.F) {
				return false;
			}

			return firstTarget.F < secondTarget.F;
		}

		/// <summary>
		/// Per layer, visits nodes ordered by PositionComparer. Each PR node moves by delta, the
		/// gap between round(PL * Scale) and its shifted position. Nodes before the first PR node
		/// move with a negative delta; nodes after the last move with a positive one. Nodes between
		/// two PR nodes are shifted or rescaled so they stay between them.
		/// </summary>
		private void AdjustFixedNodes(JCR graph, HTR layers, ETR data, int shift, int[] positions, VAR[] nodeMap) {
			if (!fixedNodesEnabled) {
				return;
			}

			for (int layerIndex = 0; layerIndex < layers.V(); layerIndex++) {
				NTR layer = layers.W(layerIndex);

				VAR[] nodes = layer.O.RL();

				QTL.R(nodes, new MKR.PositionComparer(nodeMap, positions));

				int lastFixed = -1;
				int lastDelta = 0;

				for (int index = 0; index < nodes.Length; index++) {
					VAR node = nodes[index];

					if (!PR(graph, data, node, false)) {
						continue;
					}

					int delta = DOL.R(DOL.J(graph.PL(node) * Scale)) - (shift + positions[nodeMap[node.Z].Z]);

					if (delta != 0 || lastDelta != 0) {
						if (lastFixed != -1) {
							int difference = delta - lastDelta;

							if (difference >= 0) {
								if (lastDelta > 0) {
									// When the second PR node moves right at least as far, nodes
									// between move by lastDelta plus half the difference. For
									// example, 50 and 150 give 100.
									int move = lastDelta + difference / 2;

									for (int i = lastFixed + 1; i < index; i++) {
										positions[nodeMap[nodes[i].Z].Z] += move;
									}
								}
							} else {
								// Otherwise maps the old span [low, high] onto [low + lastDelta,
								// high + delta]. For example, low 0, high 100 and deltas 20 and
								// -20 send 25 to 35 and 50 to 50.
								int low = positions[nodeMap[nodes[lastFixed].Z].Z] - lastDelta;
								int high = positions[nodeMap[node.Z].Z];

								for (int i = lastFixed + 1; i < index; i++) {
									int id = nodes[i].Z;
									double ratio = (double) (positions[nodeMap[id].Z] - low) / (double) (high - low);

									positions[nodeMap[id].Z] = low + lastDelta + DOL.R(DOL.J(ratio * (high + delta - (low + lastDelta))));
								}
							}
						} else if (delta < 0) {
							for (int i = 0; i < index; i++) {
								positions[nodeMap[nodes[i].Z].Z] += delta;
							}
						}

						positions[nodeMap[node.Z].Z] += delta;
					}

					lastDelta = delta;
					lastFixed = index;
				}

				if (lastDelta > 0 && lastFixed != -1) {
					for (int i = lastFixed + 1; i < nodes.Length; i++) {
						positions[nodeMap[nodes[i].Z].Z] += lastDelta;
					}
				}
			}
		}

		private void AddConstraint(VAR from, VAR to, double minLength, double weight, Graph auxGraph, NXR weights, NXR lengths) {
			// The weight is rounded through DOL.J and DOL.R before the int overload is used.
			AddConstraint(from, to, minLength, DOL.R(DOL.J(weight)), auxGraph, weights, lengths);
		}

		/// <summary>
		/// Length is ceil(Scale * minLength), or 0 for a non-positive minimum. For example, 12.5
		/// gives 31500 and 0.0001 gives 1. The edge is returned so that group edges can be
		/// collected.
		/// </summary>
		private OXR AddConstraint(VAR from, VAR to, double minLength, int weight, Graph auxGraph, NXR weights, NXR lengths) {
			OXR edge = auxGraph.GR(from, to);

			weights.P(edge, weight);

			if (minLength > 0) {
				int length = DOL.R(System.Math.Ceiling(Scale * minLength));

				lengths.P(edge, length);
			} else {
				lengths.P(edge, 0);
			}

			return edge;
		}

		private double GetSpacing(JCR graph, NTR layer, VAR left, VAR right, KRR offsets) {
			// Final x subtracts portOffsets, so if two solved values differ by at least this
			// length the written coordinates still differ by at least NR.
			return this.NR(graph, layer, left, right) - offsets.G(left) + offsets.G(right);
		}

		/// <summary>
		/// Two PR(..., false) nodes next to each other need no spacing when fixedNodesEnabled;
		/// otherwise spacingProvider decides, or 0 when it is null.
		/// </summary>
		virtual protected double NR(JCR graph, NTR layer, VAR left, VAR right) {
			if (fixedNodesEnabled) {
				if (left != null && right != null) {
					if (PR(graph, layoutData, left, false) && PR(graph, layoutData, right, false)) {
						return 0.0;
					}
				}
			}

			if (spacingProvider != null) {
				return spacingProvider.F(graph, layer, layoutData, left, right);
			}

			return 0.0;
		}

		virtual public bool XA {
			get {
				return layerSpanWeights;
			}
			set {
				layerSpanWeights = value;
			}
		}

		/// <summary>
		/// Raw AR 4 always allows the shift, raw 1 only when RS is above 1.0, anything else never.
		/// </summary>
		private static bool CanShiftPorts(VAR node, JCR graph, ETR data) {
			sbyte type = (sbyte) data.U(node).AR;

			if (type == 4) {
				return true;
			} else if (type == 1) {
				return graph.RS(node) > 1.0;
			}

			return false;
		}

		private static bool IsNormalNode(VAR node, ETR data) {
			return data.U(node).AR == EIR.R;
		}

		/// <summary>
		/// Puts the aligned edge's end at the node's port offset and spaces the other ends on that
		/// side outward in equal steps. For example, RS 40, offset 0, two ends before and one
		/// after, symmetric and gap 0.5 give step 20 / 2.5 = 8, so -8, -16 and +8. Each side is
		/// handled only if its node is EIR.R.
		/// </summary>
		private void DistributeEdgePorts(OXR edge, JCR graph, ETR data, double gap, bool symmetric, KRR offsets) {
			YTR info = data.S(edge);

			if (!MKR.CanDistributePorts(info, false)) {
				return;
			}

			if (MKR.IsNormalNode(edge.Q, data)) {
				double sourceOffset = offsets.G(edge.Q);
				FXR ends = GetFirstSideEnds(edge.Q, data, graph);
				FXR before = new FXR();
				FXR after = new FXR();

				bool found = false;

				for (ZY cursor = ends.QR(); cursor.Q; cursor.P()) {
					EdgeEnd end = (EdgeEnd) cursor.AR;

					if (end.Represents(edge)) {
						found = true;
						end.NearOffset = new IP(sourceOffset, end.NearOffset.L);

						continue;
					}

					if (found) {
						after.K(end);
					} else {
						before.K(end);
					}
				}

				double halfWidth = graph.RS(edge.Q) / 2.0;

				int beforeCount = symmetric ? System.Math.Max(before.Count, after.Count) : before.Count;

				// symmetric uses the larger side count on both sides so the steps match; Math.Max
				// keeps a step from turning negative when the offset lies beyond half of RS.
				double beforeStep = System.Math.Max(0.0, (halfWidth + sourceOffset) / (beforeCount + gap));
				double x = sourceOffset;

				before.NR();

				for (ZY cursor = before.QR(); cursor.Q; cursor.P()) {
					EdgeEnd end = (EdgeEnd) cursor.AR;

					x -= beforeStep;
					end.NearOffset = new IP(x, end.NearOffset.L);
				}

				int afterCount = symmetric ? System.Math.Max(before.Count, after.Count) : after.Count;

				double afterStep = System.Math.Max(0.0, (halfWidth - sourceOffset) / (afterCount + gap));

				x = sourceOffset;

				for (ZY cursor = after.QR(); cursor.Q; cursor.P()) {
					EdgeEnd end = (EdgeEnd) cursor.AR;

					x += afterStep;
					end.NearOffset = new IP(x, end.NearOffset.L);
				}
			}

			if (!MKR.IsNormalNode(edge.P, data)) {
				return;
			}

			double targetOffset = offsets.G(edge.P);
			FXR targetEnds = GetSecondSideEnds(edge.P, data, graph);
			FXR targetBefore = new YXR();
			FXR targetAfter = new YXR();

			bool targetFound = false;

			for (ZY cursor = targetEnds.QR(); cursor.Q; cursor.P()) {
				EdgeEnd end = (EdgeEnd) cursor.AR;

				if (end.Represents(edge)) {
					targetFound = true;
					end.FarOffset = new IP(targetOffset, end.FarOffset.L);

					continue;
				}

				if (targetFound) {
					targetAfter.K(end);
				} else {
					targetBefore.K(end);
				}
			}

			double targetHalfWidth = graph.RS(edge.P) / 2.0;

			int targetBeforeCount = symmetric ? System.Math.Max(targetBefore.Count, targetAfter.Count) : targetBefore.Count;

			double targetBeforeStep = System.Math.Max(0.0, (targetHalfWidth + targetOffset) / (targetBeforeCount + gap));
			double targetX = targetOffset;

			targetBefore.NR();

			for (ZY cursor = targetBefore.QR(); cursor.Q; cursor.P()) {
				EdgeEnd end = (EdgeEnd) cursor.AR;

				targetX -= targetBeforeStep;
				end.FarOffset = new IP(targetX, end.FarOffset.L);
			}

			int targetAfterCount = symmetric ? System.Math.Max(targetBefore.Count, targetAfter.Count) : targetAfter.Count;

			double targetAfterStep = System.Math.Max(0.0, (targetHalfWidth - targetOffset) / (targetAfterCount + gap));

			targetX = targetOffset;

			for (ZY cursor = targetAfter.QR(); cursor.Q; cursor.P()) {
				EdgeEnd end = (EdgeEnd) cursor.AR;

				targetX += targetAfterStep;
				end.FarOffset = new IP(targetX, end.FarOffset.L);
			}
		}

		/// <summary>
		/// Ends are visited in near or far x order. An end is an anchor when IsWithinNode accepts
		/// it and its opposite point leaves PortSpacing room for waiting and remaining ends; its
		/// port is then set to that x. Ends between anchors form groups. For example, on a node
		/// from 0 to 60, far points 5, 30 and 31 give anchors at 5 and 30, and 31 is left for the
		/// last group.
		/// </summary>
		private void DistributeNodePorts(VAR node, JCR graph, ETR data, double gap, bool outgoing) {
			double left = graph.HL(node);
			double right = left + graph.RS(node);

			if (outgoing) {
				FXR ends = GetFirstSideEnds(node, data, graph);
				FXR anchors = new FXR();

				double lastX = left;

				FXR groups = new FXR();
				FXR pending = new FXR();

				int remaining = ends.Count;

				ZY cursor = ends.QR();

				for (; cursor.Q; cursor.P()) {
					EdgeEnd end = (EdgeEnd) cursor.AR;
					double farX = end.FarPoint.R;

					remaining--;

					if (MKR.IsWithinNode(end, graph, true) && farX > lastX && farX - lastX > PortSpacing * (pending.Count + 1) && right - farX > PortSpacing * (remaining + 1)) {
						lastX = end.FarPoint.R;
						end.NearPoint = new IP(lastX, end.NearPoint.L);
						anchors.K(end);
						groups.K(pending);

						pending = new FXR();
					} else {
						pending.K(end);
					}
				}

				// Without any anchor no port is moved.
				if (anchors.P) {
					return;
				}

				groups.K(pending);

				SpreadPorts(
					(EdgeEnd[]) anchors.HR(new EdgeEnd[anchors.Count]),
					groups,
					graph,
					true,
					gap,
					false
				);

				return;
			}

			FXR incomingEnds = GetSecondSideEnds(node, data, graph);
			FXR incomingAnchors = new FXR();

			double previousX = left;

			FXR incomingGroups = new FXR();
			FXR incomingPending = new YXR();

			int incomingRemaining = incomingEnds.Count;

			ZY incomingCursor = incomingEnds.QR();

			while (incomingCursor.Q) {
				EdgeEnd end = (EdgeEnd) incomingCursor.AR;

				incomingRemaining--;

				double nearX = end.NearPoint.R;

				if (MKR.IsWithinNode(end, graph, false) && nearX > previousX && nearX - previousX > PortSpacing * (incomingPending.Count + 1) && right - nearX > PortSpacing * (incomingRemaining + 1)) {
					previousX = end.NearPoint.R;
					end.FarPoint = new IP(previousX, end.FarPoint.L);

					incomingAnchors.K(end);
					incomingGroups.K(incomingPending);

					incomingPending = new FXR();
				} else {
					incomingPending.K(end);
				}

				incomingCursor.P();
			}

			if (incomingAnchors.P) {
				return;
			}

			incomingGroups.K(incomingPending);

			SpreadPorts(
				(EdgeEnd[]) incomingAnchors.HR(new EdgeEnd[incomingAnchors.Count]),
				incomingGroups,
				graph,
				false,
				gap,
				false
			);
		}

		/// <summary>
		/// An end whose constraint on the checked side has G set, or lacks Z (outgoing) or D
		/// (incoming), is rejected. Otherwise the opposite point's x must lie strictly inside the
		/// SS bounds from JA to JA + YR.
		/// </summary>
		private static bool IsWithinNode(EdgeEnd end, JCR graph, bool outgoing) {
			if (outgoing) {
				OP bounds = graph.SS(end.NearNode());

				double x = end.FarPoint.R;

				if (end.NearConstraint != null) {
					if (end.NearConstraint.G) {
						return false;
					}

					if (!end.NearConstraint.Z) {
						return false;
					}
				}

				if (!(x > bounds.JA)) {
					return false;
				}

				return x < bounds.JA + bounds.YR;
			}

			OP farBounds = graph.SS(end.FarNode());

			double nearX = end.NearPoint.R;

			if (end.FarConstraint != null) {
				if (end.FarConstraint.G) {
					return false;
				}

				if (!end.FarConstraint.D) {
					return false;
				}
			}

			if (!(nearX > farBounds.JA)) {
				return false;
			}

			return nearX < farBounds.JA + farBounds.YR;
		}

		/// <summary>
		/// Expects one more group than anchors: group i precedes anchor i and the last group
		/// follows the last anchor. Ends before an anchor step back from it by the gap divided by
		/// count + gap (first) or count + 1. For example, anchors at 20 and 50 with two ends
		/// between give step 10, so 40 and 30. Both callers pass uniform false.
		/// </summary>
		private void SpreadPorts(EdgeEnd[] anchors, FXR groups, JCR graph, bool near, double gap, bool uniform) {
			if (anchors == null || anchors.Length == 0) {
				return;
			}

			int largestGroup = 0;

			if (uniform) {
				for (ZY cursor = groups.QR(); cursor.Q; cursor.P()) {
					FXR group = (FXR) cursor.AR;

					largestGroup = System.Math.Max(largestGroup, group.Count);
				}
			}

			ZY groupCursor = groups.QR();

			double lastX;

			if (near) {
				lastX = graph.HL(anchors[0].NearNode());
			} else {
				lastX = graph.HL(anchors[0].FarNode());
			}

			for (int i = 0; i < anchors.Length; i++) {
				EdgeEnd anchor = anchors[i];

				double anchorX;

				if (near) {
					anchorX = anchor.NearPoint.R;
				} else {
					anchorX = anchor.FarPoint.R;
				}

				FXR group = (FXR) groupCursor.AR;

				if (!group.P) {
					int count = uniform ? largestGroup : group.Count;

					double divisor;

					if (i == 0) {
						divisor = count + gap;
					} else {
						divisor = count + 1;
					}

					double step = (anchorX - lastX) / divisor;

					group.NR();

					double x = anchorX;

					for (ZY cursor = group.QR(); cursor.Q; cursor.P()) {
						EdgeEnd end = (EdgeEnd) cursor.AR;

						x -= step;

						if (near) {
							end.NearPoint = new IP(x, end.NearPoint.L);
						} else {
							end.FarPoint = new IP(x, end.FarPoint.L);
						}
					}
				}

				lastX = anchorX;
				groupCursor.P();
			}

			FXR lastGroup = (FXR) groupCursor.AR;

			if (lastGroup.P) {
				return;
			}

			EdgeEnd lastAnchor = anchors[anchors.Length - 1];

			double rightX;

			if (near) {
				rightX = graph.HL(lastAnchor.NearNode()) + graph.RS(lastAnchor.NearNode());
			} else {
				rightX = graph.HL(lastAnchor.FarNode()) + graph.RS(lastAnchor.FarNode());
			}

			int lastCount = uniform ? largestGroup : lastGroup.Count;

			// The last group steps forward from the last anchor toward the node's HL + RS.
			double lastStep = (rightX - lastX) / (lastCount + gap);
			double position = lastX;

			for (ZY cursor = lastGroup.QR(); cursor.Q; cursor.P()) {
				EdgeEnd end = (EdgeEnd) cursor.AR;

				position += lastStep;

				if (near) {
					end.NearPoint = new IP(position, end.NearPoint.L);
				} else {
					end.FarPoint = new IP(position, end.FarPoint.L);
				}
			}
		}

		/// <summary>
		/// A null constraint allows spreading. A present F must lack G, unless allowStrong is true,
		/// and must have Z. A present Q must lack G, unless allowStrong is true, and decides
		/// through D.
		/// </summary>
		private static bool CanDistributePorts(YTR info, bool allowStrong) {
			if (info.F != null) {
				if (info.F.G) {
					if (!allowStrong) {
						return false;
					}
				}

				if (!info.F.Z) {
					return false;
				}
			}

			if (info.Q == null) {
				return true;
			}

			if (info.Q.G) {
				if (!allowStrong) {
					return false;
				}
			}

			return info.Q.D;
		}

		/// <summary>
		/// QR edges without a G-flagged F come as normal ends. Same-layer edges are added when
		/// their constraint at this node has F equal to DFR.S, reversed when the node is the edge's
		/// P, so that end's near node is this node. The result is ordered by near x.
		/// </summary>
		private FXR GetFirstSideEnds(VAR node, ETR data, JCR graph) {
			FXR ends = new FXR();

			for (PXR cursor = node.QR(); cursor.Q; cursor.P()) {
				OXR edge = cursor.UR;

				YTR info = data.S(edge);

				if (info.F == null || !info.F.G) {
					ends.K(new EdgeEnd(edge, graph, data, false));
				}
			}

			QTR nodeInfo = data.U(node);

			if (nodeInfo.H() > 0) {
				GRR cell = nodeInfo.P;

				while (cell != null) {
					OXR edge = (OXR) cell.M;
					YTR info = data.S(edge);

					if ((object) edge.Q == (object) node && info.F != null && !info.F.G && info.F.F == DFR.S) {
						ends.K(new EdgeEnd(edge, graph, data, false));
					} else if ((object) edge.P == (object) node && info.Q != null && !info.Q.G && info.Q.F == DFR.S) {
						ends.K(new EdgeEnd(edge, graph, data, true));
					}

					cell = cell.U();
				}
			}

			ends.XA(new MKR.NearPointComparer());

			return ends;
		}

		/// <summary>
		/// Mirror of GetFirstSideEnds for ZR edges, Q constraints and DFR.L, ordered by far x.
		/// </summary>
		private FXR GetSecondSideEnds(VAR node, ETR data, JCR graph) {
			FXR ends = new YXR();

			for (PXR cursor = node.ZR(); cursor.Q; cursor.P()) {
				OXR edge = cursor.UR;

				YTR info = data.S(edge);

				if (info.Q == null || !info.Q.G) {
					ends.K(new EdgeEnd(edge, graph, data, false));
				}
			}

			QTR nodeInfo = data.U(node);

			if (nodeInfo.H() > 0) {
				GRR cell = nodeInfo.P;

				while (cell != null) {
					OXR edge = (OXR) cell.M;
					YTR info = data.S(edge);

					if ((object) edge.P == (object) node && info.Q != null && !info.Q.G && info.Q.F == DFR.L) {
						ends.K(new EdgeEnd(edge, graph, data, false));
					} else if ((object) edge.Q == (object) node && info.F != null && !info.F.G && info.F.F == DFR.L) {
						ends.K(new EdgeEnd(edge, graph, data, true));
					}

					cell = cell.U();
				}
			}

			ends.XA(new MKR.FarPointComparer());

			return ends;
		}

		/// <summary>
		/// Records each node's index in its layer and resets every ZR edge of layers 1 and up to
		/// unaligned. Edges with positive weight that CanDistributePorts allows with strong
		/// constraints become candidates, resolved one layer at a time.
		/// </summary>
		private void SelectAlignedEdges(JCR graph, HTR layers, ETR data, NXR aligned, BXR alignWith) {
			int[] positions = new int[graph.RA];
			int layerCount = layers.V();
			int position = 0;

			IRR firstLayer = layers.W(0).O.EA();

			while (firstLayer.Q) {
				VAR node = firstLayer.IR;

				positions[node.Z] = position++;

				firstLayer.P();
			}

			for (int layerIndex = 1; layerIndex < layerCount; layerIndex++) {
				FXR candidates = new FXR();

				position = 0;
				IRR nodes = layers.W(layerIndex).O.EA();

				while (nodes.Q) {
					VAR node = nodes.IR;

					positions[node.Z] = position++;

					for (PXR inEdges = node.ZR(); inEdges.Q; inEdges.P()) {
						OXR edge = inEdges.UR;
						YTR info = data.S(edge);

						aligned.Z(edge, false);

						double weight = GetAlignmentWeight(graph, edge, data, alignWith);

						if (!(weight > 0) || !MKR.CanDistributePorts(info, true)) {
							continue;
						}

						MKR.AlignmentCandidate candidate = new MKR.AlignmentCandidate(
							positions[edge.Q.Z],
							positions[edge.P.Z],
							edge,
							weight
						);

						candidates.K(candidate);
					}

					nodes.P();
				}

				ResolveAlignmentConflicts(candidates, aligned);
			}
		}

		/// <summary>
		/// graph.IR(BUR.AL) is read again on each call. A positive entry for the original edge
		/// counts, plus 1 when alignWith maps the edge's P to its Q.
		/// </summary>
		private int GetAlignmentWeight(JCR graph, OXR edge, ETR data, BXR alignWith) {
			YTR info = data.S(edge);
			OXR original = info.O != null ? info.O : edge;
			BXR alignment = graph.IR(BUR.AL);
			bool alignsWith = alignWith != null && alignWith.O(edge.P) == (object) edge.Q;

			if (alignment != null) {
				return alignment.F(original) + (alignsWith ? 1 : 0);
			}

			if (alignsWith) {
				return 1;
			}

			return 0;
		}

		/// <summary>
		/// Links every conflicting pair once in a conflict graph, then takes candidates greedily by
		/// weight. Each choice is aligned, and its conflicting neighbors are removed with their
		/// Node set to null. For example, A of weight 3 conflicting with B and C of weight 2 wins
		/// even though B and C together weigh more.
		/// </summary>
		private void ResolveAlignmentConflicts(FXR candidates, NXR aligned) {
			Graph conflicts = new Graph();

			KRR nodeToCandidate = UZL.S();

			for (ZY cursor = candidates.QR(); cursor.Q; cursor.P()) {
				MKR.AlignmentCandidate candidate = (MKR.AlignmentCandidate) cursor.AR;

				candidate.Node = conflicts.KR();

				nodeToCandidate.D(candidate.Node, candidate);
			}

			FXR sorted = new FXR(candidates);

			sorted.XA(new MKR.TargetIndexComparer());

			for (ZY cursor = candidates.QR(); cursor.Q; cursor.P()) {
				MKR.AlignmentCandidate candidate = (MKR.AlignmentCandidate) cursor.AR;

				for (ZY others = sorted.QR(); others.Q; others.P()) {
					MKR.AlignmentCandidate other = (MKR.AlignmentCandidate) others.AR;

					if ((object) other == (object) candidate) {
						continue;
					}

					// sorted is in target order, so each pair is checked from the candidate whose
					// target is not smaller; MA skips pairs already linked from the other side.
					if (other.TargetIndex > candidate.TargetIndex) {
						break;
					}

					if (!MKR.Conflicts(candidate, other)) {
						continue;
					}

					if (conflicts.MA(other.Node, candidate.Node)) {
						continue;
					}

					conflicts.GR(candidate.Node, other.Node);
				}
			}

			sorted.XA(new MKR.WeightComparer());

			MKR.AlignmentCandidate best = TakeBestCandidate(sorted);

			while (best != null) {
				aligned.Z(best.Edge, true);

				for (IRR neighbors = best.Node.YR(); neighbors.Q; neighbors.P()) {
					VAR neighbor = neighbors.IR;
					MKR.AlignmentCandidate rejected = (MKR.AlignmentCandidate) nodeToCandidate.O(neighbor);

					conflicts.FR(rejected.Node);

					rejected.Node = null;
				}

				conflicts.FR(best.Node);

				best = TakeBestCandidate(sorted);
			}
		}

		/// <summary>
		/// The list is in descending weight order, so the scan stops at the first live candidate
		/// lighter than the best. Among equally heavy ones, the first with the smallest Node.VR
		/// wins; it is removed from the list and returned, or null when none is live.
		/// </summary>
		private MKR.AlignmentCandidate TakeBestCandidate(FXR candidates) {
			double bestWeight = double.MinValue;
			int bestDegree = int.MaxValue;
			GRR bestCell = null;

			GRR cell = candidates.WR;

			for (; cell != null; cell = cell.U()) {
				MKR.AlignmentCandidate candidate = (MKR.AlignmentCandidate) cell.M;

				if (candidate.Node == null) {
					continue;
				}

				if (!(candidate.Weight >= bestWeight)) {
					break;
				}

				if (candidate.Node.VR < bestDegree) {
					bestWeight = candidate.Weight;
					bestDegree = candidate.Node.VR;
					bestCell = cell;
				}
			}

			if (bestCell == null) {
				return null;
			}

			return (MKR.AlignmentCandidate) candidates.DR(bestCell);
		}

		/// <summary>
		/// Sharing a source or target index always conflicts; otherwise only opposite order does.
		/// For example, (1, 4) and (2, 3) conflict, but (1, 3) and (2, 4) do not.
		/// </summary>
		private static bool Conflicts(MKR.AlignmentCandidate first, MKR.AlignmentCandidate second) {
			bool sharesEnd = first.SourceIndex == second.SourceIndex || first.TargetIndex == second.TargetIndex;
			bool result;

			if (!sharesEnd) {
				result = first.SourceIndex > second.SourceIndex && first.TargetIndex < second.TargetIndex || first.SourceIndex < second.SourceIndex && first.TargetIndex > second.TargetIndex;
			} else {
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Compares edges by the F of their P ends through placer.layoutData, so it works only
		/// while MR runs.
		/// </summary>
		private sealed class TargetOrderComparer : System.Collections.IComparer {
			private readonly MKR placer;

			public TargetOrderComparer(MKR placer) {
				this.placer = placer;
			}

			public int Compare(object o1, object o2) {
				return MWR.J(placer.layoutData.U(((OXR) o1).P).F, placer.layoutData.U(((OXR) o2).P).F);
			}
		}

		private sealed class SourceOrderComparer : System.Collections.IComparer {
			private readonly MKR placer;

			public SourceOrderComparer(MKR placer) {
				this.placer = placer;
			}

			public int Compare(object o1, object o2) {
				return MWR.J(placer.layoutData.U(((OXR) o1).Q).F, placer.layoutData.U(((OXR) o2).Q).F);
			}
		}

		private sealed class NearPointComparer : System.Collections.IComparer {
			public NearPointComparer() {}

			public int Compare(object o1, object o2) {
				MKR.EdgeEnd a = (MKR.EdgeEnd) o1;
				MKR.EdgeEnd b = (MKR.EdgeEnd) o2;

				return MWR.J(a.NearPoint.R, b.NearPoint.R);
			}
		}

		private sealed class FarPointComparer : System.Collections.IComparer {
			public FarPointComparer() {}

			public int Compare(object o1, object o2) {
				MKR.EdgeEnd a = (MKR.EdgeEnd) o1;
				MKR.EdgeEnd b = (MKR.EdgeEnd) o2;

				return MWR.J(a.FarPoint.R, b.FarPoint.R);
			}
		}

		/// <summary>
		/// Orders nodes by the solved position of their auxiliary nodes, so nodes sharing one
		/// auxiliary node compare equal.
		/// </summary>
		private sealed class PositionComparer : System.Collections.IComparer {
			private readonly VAR[] nodeMap;
			private readonly int[] positions;

			public PositionComparer(VAR[] nodeMap, int[] positions) {
				this.nodeMap = nodeMap;
				this.positions = positions;
			}

			public int Compare(object o1, object o2) {
				VAR a = nodeMap[((VAR) o1).Z];
				VAR b = nodeMap[((VAR) o2).Z];

				return MWR.J(positions[a.Z], positions[b.Z]);
			}
		}

		private class PortTask {
			internal VAR Node;
			internal bool Outgoing;
			internal int Degree;

			internal PortTask(VAR node, bool outgoing, int degree) {
				Node = node;
				Outgoing = outgoing;
				Degree = degree;
			}
		}

		private sealed class PortTaskComparer : System.Collections.IComparer {
			public PortTaskComparer() {}

			public int Compare(object o1, object o2) {
				return MWR.J(((MKR.PortTask) o1).Degree, ((MKR.PortTask) o2).Degree);
			}
		}

		internal class AlignmentCandidate {
			internal int SourceIndex;
			internal int TargetIndex;
			internal double Weight;
			internal YXR Conflicts;
			internal OXR Edge;
			/// <summary>
			/// Node in the conflict graph; set to null once the candidate is rejected, so
			/// TakeBestCandidate skips it.
			/// </summary>
			internal VAR Node;

			internal AlignmentCandidate(int sourceIndex, int targetIndex, OXR edge, double weight) {
				SourceIndex = sourceIndex;
				TargetIndex = targetIndex;
				Conflicts = new YXR();
				Edge = edge;
				Weight = weight;
			}
		}

		private class TargetIndexComparer : System.Collections.IComparer {
			public TargetIndexComparer() {}

			virtual public int Compare(object o1, object o2) {
				MKR.AlignmentCandidate a = (MKR.AlignmentCandidate) o1;
				MKR.AlignmentCandidate b = (MKR.AlignmentCandidate) o2;

				return MWR.J(a.TargetIndex, b.TargetIndex);
			}
		}

		private class WeightComparer : System.Collections.IComparer {
			public WeightComparer() {}

			virtual public int Compare(object o1, object o2) {
				MKR.AlignmentCandidate a = (MKR.AlignmentCandidate) o1;
				MKR.AlignmentCandidate b = (MKR.AlignmentCandidate) o2;

				// The arguments are swapped, so sorting puts the heaviest candidate first.
				return MWR.J(b.Weight, a.Weight);
			}
		}
	}
}
