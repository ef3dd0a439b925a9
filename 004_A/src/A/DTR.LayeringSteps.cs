/*
 * Runs a layering pass with group-edge rewriting and then regroups the resulting layers. The main
 * entry R(graph, nodeMap, ...) optionally hides edges inside and around groups and adds
 * replacement edges to group members. It then runs the layerer and passes the layers to L(graph,
 * layers), which rebuilds them from an order derived from a constraint graph. The hidden and added
 * edges are collected in two YXR lists, and the restore step must run after layering. Virtual
 * factory methods create collaborators, and static helpers give each end of an edge that crosses
 * layers a south or north descriptor through ptr.DA.
 */
using System;

namespace A {
	public partial class DTR : SB {
		/// <summary>
		/// Leaves the layers untouched unless TLR.SR(graph) holds and LRR.R accepts the constraint
		/// graph. It chains component nodes and layer nodes, then ties each layer between the
		/// component bounds of its members. Finally it empties every layer and rebuilds them from
		/// the nodes sorted by DVR.
		/// </summary>
		internal void L(JCR graph, HTR layers) {
			if (!TLR.SR(graph)) {
				return;
			}
			TLR components = TLR.LR(graph);
			zaldaNia.jalsaTro.Algorithms.Graph constraintGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			// One more node than there are components, so that index range.L() + 1 exists for the
			// last component; with 3 components, nodes 0..3 exist and a member with range 2..2
			// links componentNodes[2] to its layer and that layer to componentNodes[3].
			VAR[] componentNodes = new VAR[components.Z.Count + 1];
			for (int i = 0; i < componentNodes.Length; i++) {
				componentNodes[i] = constraintGraph.KR();
				if (i > 0) {
					constraintGraph.GR(componentNodes[i - 1], componentNodes[i]);
				}
			}
			VAR[] layerNodes = new VAR[layers.V()];
			for (int i = 0; i < layerNodes.Length; i++) {
				layerNodes[i] = constraintGraph.KR();
				if (i > 0) {
					constraintGraph.GR(layerNodes[i - 1], layerNodes[i]);
				}
			}
			BXR markedNodes = graph.IR(TLR.L);
			KRR layerIndices = UZL.S();
			int[] averagePositions = new int[layers.V()];
			// Declared outside the loop, so a layer with no marked members inherits the previous
			// layer's average (0 for leading layers).
			int average = 0;
			for (int layerIndex = 0; layerIndex < layers.V(); layerIndex++) {
				NTR layer = layers.W(layerIndex);
				int count = 0;
				int sum = 0;
				for (IRR layerMembers = layer.O.EA(); layerMembers.Q; layerMembers.P()) {
					VAR node = layerMembers.IR;
					NIA range = NIA.R(node, graph);
					constraintGraph.GR(componentNodes[range.R()], layerNodes[layerIndex]);
					constraintGraph.GR(layerNodes[layerIndex], componentNodes[range.L() + 1]);
					layerIndices.P(node, layerIndex);
					if (markedNodes.O(node) != null) {
						sum += range.R();
						count++;
					}
				}
				if (count > 0) {
					// Integer division: marked ranges starting at 4 and 7 give 11 / 2 = 5.
					average = sum / count;
				}
				averagePositions[layerIndex] = average;
			}
			// Checked before any layer is cleared, so returning here keeps the original layering
			// intact.
			if (!LRR.R(constraintGraph)) {
				return;
			}
			while (layers.V() > 0) {
				layers.I(0);
			}
			VAR[] sortedNodes = graph.OA();
			DTR.DVR comparer = new DTR.DVR(markedNodes, layerIndices, averagePositions);
			MWR.T(sortedNodes, comparer);
			int newLayerIndex = 0;
			NTR newLayer = layers.M(BIR.R, newLayerIndex);
			for (int i = 0; i < sortedNodes.Length; i++) {
				VAR node = sortedNodes[i];
				// Consecutive nodes that compare equal share a layer: with compare(a,b)=0 and
				// compare(b,c)≠0 the sorted sequence a,b,c becomes layers {a,b} and {c}.
				if (i > 0 && comparer.Compare(sortedNodes[i - 1], node) != 0) {
					newLayerIndex++;
					newLayer = layers.M(BIR.R, newLayerIndex);
				}
				newLayer.J(node);
			}
		}

		private void R(FWA target, long value) {
			QWA assignment = target as QWA;
			if (assignment != null) {
				assignment.R(value);
			}
		}

		/// <summary>
		/// Unwraps an MOR and then a VOR wrapper before checking for TMR; any other type is
		/// ignored.
		/// </summary>
		private void R(ISR target, long value) {
			object current = target;
			if (current is MOR) {
				current = ((MOR) current).XY;
			}
			if (current is VOR) {
				current = ((VOR) current).ZP;
			}
			if (current is TMR) {
				((TMR) current).QO = value;
			}
		}

		private void R(FMR target, long value) {
			object current = target;
			if (current is GIR) {
				((GIR) current).BA = value;
			} else if (current is GJA) {
				((GJA) current).R(value);
			}
		}

		private void R(SOR target, long value) {
			object current = target;
			if (current is MKR) {
				((MKR) current).ZR = value;
			}
		}

		internal void R(JCR graph, BXR nodeMap, ISR layerer, HTR layers, ETR itemData, ISR reverser, KRR marks, TVR grouping, PTR ptr) {
			YXR addedEdges = new YXR();
			YXR hiddenEdges = new YXR();
			NXR edgeMarks = UZL.W();
			VAR root = null;
			// root stays null, so both rewriting passes start from the top-level children that
			// grouping.SL(null) returns. Inner edges are hidden first, and then the edges at the
			// group borders are redirected, all between grouping.H() and grouping.P().
			if (S() && grouping != null && grouping.RL) {
				grouping.H();
				R(graph, hiddenEdges, grouping, root);
				R(graph, addedEdges, hiddenEdges, grouping, root, edgeMarks, ptr);
				grouping.P();
			}
			DTR.UTR result = R(graph, nodeMap, grouping, (BXR) edgeMarks);
			KRR flags = UZL.S();
			// For an SIR layerer, the nodes in result.R are reinserted and flagged only while VC
			// runs, then unflagged and hidden again. Other layerers instead receive the grouping
			// under a graph key that is removed afterwards.
			if (layerer is SIR) {
				QE restored = result.R.YR();
				while (restored.J) {
					VAR node = (VAR) restored.T();
					graph.ER(node);
					flags.Z(node, true);
				}
				((SIR) layerer).SY(flags);
				layerer.VC(graph, layers, itemData);
				QE rehidden = result.R.YR();
				while (rehidden.J) {
					VAR node = (VAR) rehidden.T();
					flags.Z(node, false);
					graph.BR(node);
				}
			} else {
				graph.WL("AspectRatioComponentLayerer.GROUPING_SUPPORT", MDL.S(grouping));
				layerer.VC(graph, layers, itemData);
				graph.ML("AspectRatioComponentLayerer.GROUPING_SUPPORT");
			}
			L(graph, layers);
			R(reverser, graph, layers, itemData, result, (EXR) marks, flags);
			// Undoes the group rewriting only after layering and the later steps have finished
			// with the rewired graph.
			if (S() && grouping != null && grouping.RL) {
				grouping.H();
				R(graph, addedEdges, hiddenEdges);
				grouping.P();
			}
		}

		/// <summary>
		/// Removes the added replacement edges before reinserting the hidden originals.
		/// </summary>
		private void R(JCR graph, YXR addedEdges, YXR hiddenEdges) {
			for (PXR cell = addedEdges.ZA(); cell.Q; cell.P()) {
				graph.DR(cell.UR);
			}
			for (PXR cell = hiddenEdges.ZA(); cell.Q; cell.P()) {
				graph.ER(cell.UR);
			}
		}

		/// <summary>
		/// For each non-root group, an edge from outside the group is replaced by copies that link
		/// its outer end, or each member if that end is itself a group, to every member of this
		/// group. ptr.JA builds each copy with the original edge as template. For an edge X→G where
		/// G has members m1 and m2, this yields X→m1 and X→m2 and hides the original edge. Child
		/// groups are handled recursively.
		/// </summary>
		private void R(JCR graph, YXR addedEdges, YXR hiddenEdges, TVR grouping, VAR group, NXR edgeMarks, PTR ptr) {
			if (group != null) {
				TAR members = grouping.LL(group);
				// Iterates a new list built from the in-edges, because the loop hides the edges it
				// visits.
				YXR inEdges = new YXR(group.ZR());
				for (PXR cell = inEdges.ZA(); cell.Q; cell.P()) {
					OXR edge = cell.UR;
					VAR source = edge.Q;
					// Self-loops on the group are skipped and stay visible.
					if (source == group) {
						continue;
					}
					if (!grouping.VA(source)) {
						R(members, source, addedEdges, edgeMarks, true, ptr, edge);
					} else {
						for (IRR sourceMembers = grouping.LL(source).EA(); sourceMembers.Q; sourceMembers.P()) {
							R(members, sourceMembers.IR, addedEdges, edgeMarks, true, ptr, edge);
						}
					}
					hiddenEdges.K(edge);
					graph.BR(edge);
				}
				YXR outEdges = new YXR(group.QR());
				for (PXR cell = outEdges.ZA(); cell.Q; cell.P()) {
					OXR edge = cell.UR;
					VAR target = edge.P;
					if (target == group) {
						continue;
					}
					if (!grouping.VA(target)) {
						R(members, target, addedEdges, edgeMarks, false, ptr, edge);
					} else {
						for (IRR targetMembers = grouping.LL(target).EA(); targetMembers.Q; targetMembers.P()) {
							R(members, targetMembers.IR, addedEdges, edgeMarks, false, ptr, edge);
						}
					}
					hiddenEdges.K(edge);
					graph.BR(edge);
				}
			}
			for (IRR children = grouping.SL(group).EA(); children.Q; children.P()) {
				VAR child = children.IR;
				if (grouping.VA(child)) {
					R(graph, addedEdges, hiddenEdges, grouping, child, edgeMarks, ptr);
				}
			}
		}

		/// <summary>
		/// Hides every edge that joins a group to one of its own members. The group is added to the
		/// member set, so its self-loops are hidden too. Matches are gathered before hiding, so the
		/// hide calls stay out of the linked-edge walk.
		/// </summary>
		private void R(JCR graph, YXR hiddenEdges, TVR grouping, VAR group) {
			if (group != null) {
				// Returns null when grouping.RL is false; here it is only reached after the caller
				// has checked RL.
				FTL members = R(grouping, group);
				members.K(group);
				YXR edges = new YXR();
				for (OXR edge = group.KR; edge != null; edge = edge.LR) {
					if (members.Contains(edge.Q)) {
						edges.K(edge);
					}
				}
				for (PXR cell = edges.ZA(); cell.Q; cell.P()) {
					OXR innerEdge = cell.UR;
					hiddenEdges.K(innerEdge);
					graph.BR(innerEdge);
				}
				edges = new YXR();
				for (OXR edge = group.OR; edge != null; edge = edge.AR) {
					if (members.Contains(edge.P)) {
						edges.K(edge);
					}
				}
				for (PXR cell = edges.ZA(); cell.Q; cell.P()) {
					OXR innerEdge = cell.UR;
					hiddenEdges.K(innerEdge);
					graph.BR(innerEdge);
				}
			}
			for (IRR children = grouping.SL(group).EA(); children.Q; children.P()) {
				VAR child = children.IR;
				if (grouping.VA(child)) {
					R(graph, hiddenEdges, grouping, child);
				}
			}
		}

		private FTL R(TVR grouping, VAR group) {
			if (!grouping.RL) {
				return null;
			}
			FTL members = new COL();
			grouping.AL(group, new DTR.ZVR(group, members));
			return members;
		}

		/// <summary>
		/// Creates one copy of template between node and each other entry in nodes: node→other when
		/// outgoing, other→node otherwise. Each copy is recorded in addedEdges and marked true in
		/// edgeMarks.
		/// </summary>
		private void R(TAR nodes, VAR node, YXR addedEdges, NXR edgeMarks, bool outgoing, PTR ptr, OXR template) {
			for (IRR cells = nodes.EA(); cells.Q; cells.P()) {
				VAR other = cells.IR;
				if (other == node) {
					continue;
				}
				OXR edge = outgoing ? ptr.JA(node, other, template) : ptr.JA(other, node, template);
				addedEdges.K(edge);
				edgeMarks.Z(edge, true);
			}
		}

		protected virtual EKL ZY(JCR graph) {
			return EKL.AR(graph) ? null : new EKL(graph);
		}

		private DTR.FTR R(JCR graph) {
			BXR map = QY(graph);
			return (map == null) ? null : new DTR.FTR(map);
		}

		protected virtual BXR QY(JCR graph) {
			return graph.IR(LL);
		}

		protected virtual BXR YY(JCR graph) {
			return graph.IR(MR);
		}

		protected virtual BXR PY(JCR graph) {
			return graph.IR(CL);
		}

		protected virtual BXR BY(JCR graph) {
			return graph.IR(WL);
		}

		/// <summary>
		/// Returns nodeMap unchanged when any of the three HKL providers is absent; otherwise GTR
		/// rebuilds the map node by node.
		/// </summary>
		private BXR R(JCR graph, BXR nodeMap) {
			if (nodeMap == null) {
				return null;
			}
			BXR firstProvider = graph.IR(HKL.R);
			BXR secondProvider = graph.IR(HKL.L);
			BXR thirdProvider = graph.IR(HKL.S);
			if (firstProvider == null || secondProvider == null || thirdProvider == null) {
				return nodeMap;
			}
			DTR.GTR builder = new DTR.GTR(graph, nodeMap, thirdProvider);
			builder.R(graph, firstProvider, secondProvider);
			IRR nodes = builder.R();
			while (nodes.Q) {
				builder.R(nodes.IR, builder.R(nodes.IR));
				nodes.P();
			}
			builder.R(graph);
			return builder.ia;
		}

		/// <summary>
		/// Temporarily installs a QVR wrapper under HKL.S while ptr visits every node and each of
		/// its outgoing edges. The finally block restores the previous provider, or removes the key
		/// if there was none, and calls support.H().
		/// </summary>
		protected virtual void EY(JCR graph, PTR ptr) {
			EKL support = new EKL(graph);
			BXR previous = graph.IR(HKL.S);
			UB replacement = new DTR.QVR(support);
			graph.WL(HKL.S, replacement);
			try {
				for (IRR nodes = graph.CA(); nodes.Q; nodes.P()) {
					VAR node = nodes.IR;
					ptr.XA(node);
					for (OXR edge = node.OR; edge != null; edge = edge.AR) {
						ptr.NR(edge);
					}
				}
			} finally {
				if (previous != null) {
					graph.WL(HKL.S, previous);
				} else {
					graph.ML(HKL.S);
				}
				support.H();
			}
		}

		protected virtual FMR HY() {
			GJA a = new GJA();
			a.R(J);
			return a;
		}

		protected virtual HTR NY(ETR itemData) {
			return new DTR.STR(itemData);
		}

		internal virtual WJA XP() {
			object value = this.FY("y.layout.hierarchic.incremental.HierarchicLayouter.layoutOrientation");
			// Falls back to 0 when the property is absent or not IConvertible.
			sbyte orientation = 0;
			if (value is IConvertible) {
				orientation = DOL.J((IConvertible) value);
			}
			return new WJA(orientation);
		}

		internal virtual PVA RP(ETR itemData, PTR ptr) {
			PVA a = new PVA(itemData, ptr);
			a.R(J);
			return a;
		}

		internal virtual TVR AP(JCR graph, ETR itemData, BXR nodeMap) {
			TVR grouping = new TVR(graph, itemData, nodeMap);
			object distance = this.FY("GroupingSupport.minimumGroupDistance");
			if (distance is IConvertible) {
				grouping.LA = DOL.V((IConvertible) distance);
			}
			return grouping;
		}

		internal virtual ZVA LP() {
			ZVA a = new ZVA();
			// Only a boxed double is read; an int value for this key is ignored.
			if (this.FY("y.layout.hierarchic.incremental.HierarchicLayouter.minimumNodeToEdgeLabelDist") is double) {
				double distance = DOL.V((IConvertible) this.FY("y.layout.hierarchic.incremental.HierarchicLayouter.minimumNodeToEdgeLabelDist"));
				a.R(distance);
			}
			return a;
		}

		internal virtual HMA SP(EGR data) {
			return new HMA(data);
		}

		internal virtual DJA UP() {
			return new DJA();
		}

		internal virtual AIA WP(JCR graph) {
			// Returns null when the graph has no BIA.R provider.
			if (graph.IR(BIA.R) == null) {
				return null;
			}
			// Only a boxed bool true enables this; null or the string "true" gives false.
			bool keepInterGroupConstraints = true.Equals(this.FY("HierarchicLayouter.keepInterGroupConstraints"));
			return new TIA(keepInterGroupConstraints);
		}

		internal virtual FWA MP(PVA placement, TVR grouping) {
			QWA a = new QWA(placement, grouping);
			a.R(J);
			return a;
		}

		protected virtual ISR IP() {
			return new SIR(new LMR());
		}

		internal virtual DMA VP() {
			return new DMA();
		}

		internal virtual NMA JP() {
			return new NMA();
		}

		protected virtual BTR TP() {
			return new DTR.RTR();
		}

		/// <summary>
		/// Runs the optional stage, then looks at every edge whose endpoints lie in different
		/// layers. span is target layer minus source layer, so 2→5 gives 3 and the source end gets
		/// South while the target end gets North. A negative span reverses both. The strong variant
		/// is chosen when the matching end descriptor's G flag is set.
		/// </summary>
		private static void L(OMR stage, JCR graph, HTR layers, ETR itemData, PTR ptr) {
			if (stage != null) {
				stage.SR(graph, layers, itemData, ptr);
			}
			IQR strongSouth = IQR.UR(DFR.South, true);
			IQR strongNorth = IQR.UR(DFR.North, true);
			IQR weakSouth = IQR.UR(DFR.South, false);
			IQR weakNorth = IQR.UR(DFR.North, false);
			for (PXR cell = graph.GA(); cell.Q; cell.P()) {
				OXR edge = cell.UR;
				YTR edgeData = itemData.S(edge);
				QTR sourceData = itemData.U(edge.Q);
				QTR targetData = itemData.U(edge.P);
				int span = targetData.K - sourceData.K;
				if (span != 0) {
					ZIR constraints = edgeData.T;
					// The source end is skipped for nodes with a non-default AR, nodes listed in
					// the MQR.R map, an existing D value while a stage is present, a D constraint
					// flag, or an end descriptor whose H is false.
					if (sourceData.AR == default(EIR) && !R(edge.Q)
						&& (edgeData.D == null || stage == null)
						&& (constraints == null || !constraints.D)
						&& (edgeData.F == null || edgeData.F.H)) {
						if (edgeData.F != null && edgeData.F.G) {
							ptr.DA(edge, true, span > 0 ? strongSouth : strongNorth);
						} else {
							ptr.DA(edge, true, span > 0 ? weakSouth : weakNorth);
						}
					}
					if (targetData.AR == default(EIR)
						&& (edgeData.P == null || stage == null)
						&& !R(edge.P)
						&& (constraints == null || !constraints.Z)
						&& (edgeData.Q == null || edgeData.Q.H)) {
						if (edgeData.Q != null && edgeData.Q.G) {
							ptr.DA(edge, false, span > 0 ? strongNorth : strongSouth);
						} else {
							ptr.DA(edge, false, span > 0 ? weakNorth : weakSouth);
						}
					}
				}
			}
		}

		/// <summary>
		/// True when the graph's MQR.R map holds a non-null value for the node.
		/// </summary>
		private static bool R(VAR node) {
			BXR map = node.D.IR(MQR.R);
			return map != null && map.O(node) != null;
		}

		private void R(OMR stage, JCR graph, HTR layers, ETR itemData, PTR ptr) {
			if (stage != null) {
				stage.UR(graph, layers, itemData, ptr);
			}
		}

		/// <summary>
		/// Marks nodes in four passes over all layers. The first pass marks plain nodes whose I.V
		/// is default or S, and the L, S and R passes follow in that order. Each pass sees the
		/// marks set before it, so the order matters. Marked nodes and every edge touching them are
		/// hidden; nodes go to result.L and edges to result.U. Edges with an entry in edgeMap are
		/// hidden as well.
		/// </summary>
		private DTR.UTR R(JCR graph, HTR layers, ETR itemData, BXR edgeMap, TVR grouping) {
			DTR.UTR result = new DTR.UTR();
			KRR marked = graph.XL();
			for (int i = 0; i < layers.V(); i++) {
				for (GRR cell = layers.W(i).O.WR; cell != null; cell = cell.U()) {
					VAR node = (VAR) cell.M;
					QTR data = itemData.U(node);
					if (data.AR == default(EIR) && (data.I.V == default(PIR) || data.I.V == PIR.S)) {
						marked.Z(node, true);
					}
				}
			}
			for (int i = 0; i < layers.V(); i++) {
				for (GRR cell = layers.W(i).O.WR; cell != null; cell = cell.U()) {
					VAR node = (VAR) cell.M;
					if (L(node, itemData.U(node), itemData, edgeMap, marked)) {
						marked.Z(node, true);
					}
				}
			}
			for (int i = 0; i < layers.V(); i++) {
				for (GRR cell = layers.W(i).O.WR; cell != null; cell = cell.U()) {
					VAR node = (VAR) cell.M;
					if (S(node, itemData.U(node), itemData, edgeMap, marked)) {
						marked.Z(node, true);
					}
				}
			}
			for (int i = 0; i < layers.V(); i++) {
				for (GRR cell = layers.W(i).O.WR; cell != null; cell = cell.U()) {
					VAR node = (VAR) cell.M;
					if (R(node, itemData.U(node), itemData, edgeMap, marked)) {
						marked.Z(node, true);
					}
				}
			}
			grouping.WA(layers, marked);
			for (PXR cell = graph.GA(); cell.Q; cell.P()) {
				OXR edge = cell.UR;
				if (marked.K(edge.Q) || marked.K(edge.P)) {
					graph.BR(edge);
					result.U.K(edge);
				}
			}
			for (int i = 0; i < layers.V(); i++) {
				FXR list = layers.W(i).O;
				for (GRR cell = list.WR; cell != null; cell = cell.U()) {
					VAR node = (VAR) cell.M;
					if (!marked.K(node)) {
						continue;
					}
					for (OXR edge = node.KR; edge != null; edge = edge.LR) {
						graph.BR(edge);
						result.U.K(edge);
					}
					for (OXR edge = node.OR; edge != null; edge = edge.AR) {
						graph.BR(edge);
						result.U.K(edge);
					}
					graph.BR(node);
					// Also takes the marked node out of its layer, not only out of the graph.
					list.DR(cell);
					result.L.K(node);
				}
			}
			for (PXR cell = graph.GA(); cell.Q; cell.P()) {
				OXR edge = cell.UR;
				if (edgeMap.O(edge) != null) {
					graph.BR(edge);
					result.U.K(edge);
				}
			}
			grouping.AR(layers);
			// Hands the temporary mark map back to the graph once marking is complete.
			graph.AL(marked);
			return result;
		}

		private static bool S(VAR node, QTR nodeData, ETR itemData, BXR edgeMap, KRR marked) {
			if (nodeData.AR == EIR.I) {
				if (marked.K(node)) {
					return true;
				}
				bool result = false;
				for (OXR edge = node.KR; edge != null; edge = edge.LR) {
					bool accepted = marked.K(edge.Q);
					if (!accepted) {
						OXR original = itemData.S(edge).O;
						accepted = marked.K(original.P) || S(original.Q, itemData.U(original.Q), itemData, edgeMap, marked);
						if (!accepted) {
							accepted = edgeMap.O(original) != null;
						}
					}
					if (!accepted) {
						return false;
					}
					result = true;
				}
				return result;
			}
			if (nodeData.AR == EIR.V) {
				if (marked.K(node)) {
					return true;
				}
				bool result = false;
				for (OXR edge = node.OR; edge != null; edge = edge.AR) {
					bool accepted = marked.K(edge.P);
					if (!accepted) {
						OXR original = itemData.S(edge).O;
						accepted = marked.K(original.Q) || S(original.P, itemData.U(original.P), itemData, edgeMap, marked);
						if (!accepted) {
							accepted = edgeMap.O(original) != null;
						}
					}
					if (!accepted) {
						return false;
					}
					result = true;
				}
				return result;
			}
			return false;
		}

		/// <summary>
		/// Only AR J or T nodes qualify. They are accepted when the node's O or either end of its
		/// edge T is marked, or when T or its original edge has an entry in edgeMap.
		/// </summary>
		private static bool L(VAR node, QTR nodeData, ETR itemData, BXR edgeMap, KRR marked) {
			if (nodeData.AR != EIR.J && nodeData.AR != EIR.T) {
				return false;
			}
			if (marked.K(nodeData.O) || marked.K(nodeData.T.Q) || marked.K(nodeData.T.P)) {
				return true;
			}
			OXR edge = nodeData.T;
			if (edgeMap.O(edge) != null) {
				return true;
			}
			YTR edgeData = itemData.S(edge);
			if (edgeData == null || edgeData.O == null) {
				return false;
			}
			return edgeMap.O(edgeData.O) != null;
		}
	}
}
