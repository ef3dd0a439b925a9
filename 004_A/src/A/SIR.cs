/*
 * Assigns a layer index to each node by building a separate constraint graph, solving it, and
 * writing the result back into the layer list. VC drives the whole flow. It maps each existing
 * layer to one constraint node and groups graph nodes under representatives. It then adds anchor
 * and constraint edges in CreateConstraintGraph, runs a first layering in PrepareLayering, turns
 * graph edges into constraints in AddEdgeConstraints, and solves in AssignLayers before
 * CompactLayers. The constraint graph, representatives, groupMembers, edgeWeights and minLengths
 * are fields set up in VC, so the private steps rely on that call order. The static L and S
 * methods delete edges, weighed by cost, until a graph has no cycle.
 */
using System;
using System.Collections;

namespace A
{
	public class SIR : ISR
	{
		private const int MinLength = 2;
		/// <summary>
		/// Key under which PrepareLayering attaches, on the constraint graph, the map from each
		/// constraint edge it adds to the graph edge it came from.
		/// </summary>
		private static readonly string OriginalEdgesKey = "y.layout.hierarchic.incremental.ConstraintIncrementalLayerer.ORIG_EDGES";
		/// <summary>
		/// Key VC looks up on the graph for per-edge weights. When it is present, GetEdgeWeight
		/// reads it, and its presence alone sends VC down the constraint path even without layer
		/// constraints.
		/// </summary>
		public static readonly string XL = "y.layout.hierarchic.incremental.ConstraintIncrementalLayerer.EDGE_WEIGHTS_DPKEY";
		/// <summary>
		/// First and last entries of layerAnchors. A same-layer merge in CreateConstraintGraph may
		/// replace them with the kept representative, and PrepareLayering gives them layers -1 and
		/// maxLayer + 1 in initialLayers.
		/// </summary>
		private VAR sourceNode;
		private VAR sinkNode;
		/// <summary>
		/// Nodes made by AddHelperNode, one for each edge constraint whose ends' ranges overlap.
		/// ResolveSameLayerEdges reads their two successors.
		/// </summary>
		private TAR helperNodes;
		/// <summary>
		/// Nodes set through SY. VC gives them a false hint, passes them to the hider and never
		/// writes them into a layer.
		/// </summary>
		private KRR excludedNodes;
		/// <summary>
		/// Constraint edges with minimum length 0 that touch the first or last anchor.
		/// CompactLayers removes them before splitting into components, and ResolveSameLayerEdges
		/// never reuses one of them.
		/// </summary>
		private KRA layerEdges;
		/// <summary>
		/// Chain of constraint nodes from sourceNode to sinkNode. Each consecutive pair encloses
		/// one band, and each node is tied to the anchors around its range.
		/// </summary>
		private VAR[] layerAnchors;
		private readonly ISR coreLayerer;
		private BXR constraintProvider;
		/// <summary>
		/// Maps a node id, from the ODR.R provider or the node itself, to the node. Constraints
		/// store ids, so this is how they find their other node. VC clears it at the end.
		/// </summary>
		private OOL nodesById;
		private bool noConstraints;
		private JCR constraintGraph;
		private NXR edgeWeights;
		private NXR minLengths;
		/// <summary>
		/// Group of graph nodes each constraint node stands for. Layer nodes start with a copy of
		/// their layer, source and sink start empty, and merges move members between groups.
		/// </summary>
		private KRR groupMembers;
		/// <summary>
		/// Layer of each constraint node from the first solve in PrepareLayering. AddEdgeConstraint
		/// uses it to choose which end of a helper is upper.
		/// </summary>
		private KRR initialLayers;
		/// <summary>
		/// Graph node to constraint node. Nodes of existing layers map to their layer's node, and
		/// others get a singleton representative on demand.
		/// </summary>
		private KRR representatives;
		private BXR edgeWeightProvider;
		/// <summary>
		/// Weight given to helper edges. It collects S() of queued relative constraints, plus 10,
		/// plus the weight of every edge handled in AddEdgeConstraints, so one helper edge
		/// outweighs all of those edge weights together.
		/// </summary>
		private int heavyWeight;
		private YXR interComponentEdges;
		private YXR intraComponentEdges;
		private KRR helperEdges;
		private YXR reversedEdges;
		/// <summary>
		/// When true, HasSameLayerEdge reports nothing, so VC skips the extra resolve-and-solve
		/// pass.
		/// </summary>
		private bool skipSameLayerCheck;

		/// <summary>
		/// The given layerer is used as is when UsesCompatibleLayerer accepts it. Otherwise
		/// PrepareLayering falls back to a new LMR, and the unconstrained path wraps it in MOR when
		/// needed.
		/// </summary>
		public SIR(ISR coreLayerer)
		{
			excludedNodes = null;
			this.coreLayerer = coreLayerer;
		}

		public virtual bool UG
		{
			get
			{
				return skipSameLayerCheck;
			}
			set
			{
				skipSameLayerCheck = value;
			}
		}

		internal virtual KRR LY()
		{
			return excludedNodes;
		}

		/// <summary>
		/// Must be set before VC runs, since VC reads excludedNodes while collecting new nodes and
		/// while hiding.
		/// </summary>
		internal virtual void SY(KRR nodes)
		{
			excludedNodes = nodes;
		}

		public virtual void VC(JCR graph, HTR layers, ETR layoutData)
		{
			// An empty layer list means a full run: each node not excluded is new and hinted true.
			// Otherwise the hints come from the DTR.GL provider, and without that provider VC
			// returns with the layers untouched.
			bool fromScratch = layers.V() == 0;
			BXR incrementalHints;
			KRA newNodes = new KRA(64);
			if (fromScratch)
			{
				KRR hintMap = UZL.S();
				for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
				{
					VAR node = nodes.IR;
					if (excludedNodes != null && excludedNodes.K(node))
					{
						hintMap.Z(node, false);
					}
					else
					{
						newNodes.K(node);
						hintMap.Z(node, true);
					}
				}
				incrementalHints = hintMap;
			}
			else
			{
				incrementalHints = graph.IR(DTR.GL);
				if (incrementalHints == null)
					return;
				for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
				{
					VAR node = nodes.IR;
					if (incrementalHints.K(node))
						newNodes.K(node);
				}
			}
			// The constraint source is the value the LOR.R provider holds for the graph itself,
			// not for a node. HasConstraints below depends on it being set first.
			BXR constraintDp = graph.IR(LOR.R);
			if (constraintDp == null)
				constraintProvider = null;
			else
				constraintProvider = (BXR) constraintDp.O(graph);
			noConstraints = !HasConstraints(graph);
			constraintGraph = new TCR();
			edgeWeightProvider = graph.IR(XL);
			representatives = UZL.S();
			groupMembers = constraintGraph.XL();
			heavyWeight = 0;
			edgeWeights = constraintGraph.RL();
			minLengths = constraintGraph.RL();
			// Each existing layer becomes one constraint node. Consecutive layer nodes are linked
			// with minimum length 2 and a weight equal to the JR sum of the later layer. For
			// example, nodes with JR 1, 1 and 3 in layer i give that edge weight 5.
			VAR[] layerNodes = new VAR[layers.V()];
			for (int i = 0; i < layerNodes.Length; i++)
			{
				VAR layerNode = constraintGraph.KR();
				layerNodes[i] = layerNode;
				int weightSum = 0;
				for (GRR cell = layers.W(i).O.WR; cell != null; cell = cell.U())
				{
					VAR node = (VAR) cell.M;
					weightSum = weightSum + node.JR;
					representatives.D(node, layerNode);
				}
				groupMembers.D(layerNode, new TAR(layers.W(i).O));
				if (i > 0)
				{
					OXR layerEdge = constraintGraph.GR(layerNodes[i - 1], layerNode);
					minLengths.P(layerEdge, 2);
					edgeWeights.P(layerEdge, weightSum);
				}
			}
			// Ids come from the ODR.R provider when present. A node with no provider or a null id
			// is keyed by itself, matching the lookup in HasConstraints and CreateConstraintGraph.
			BXR nodeIds = graph.IR(ODR.R);
			nodesById = new OOL();
			if (nodeIds == null)
			{
				for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
				{
					VAR node = nodes.IR;
					nodesById.G(node, node);
				}
			}
			else
			{
				for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
				{
					VAR node = nodes.IR;
					object id = nodeIds.O(node) ?? (object) node;
					nodesById.G(id, node);
				}
			}
			reversedEdges = new YXR();
			if (!noConstraints || edgeWeightProvider != null)
				CreateConstraintGraph(graph);
			// Excluded nodes are handed to the hider for the whole layering, and both return paths
			// below call hider.O().
			VDL hider = new VDL(graph);
			if (excludedNodes != null)
			{
				for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
				{
					VAR node = nodes.IR;
					if (excludedNodes.K(node))
						hider.F(node);
				}
			}
			// With neither layer or node constraints nor edge weights, the constraint graph is not
			// built. New nodes or a full run go to the wrapped layerer, and any other case goes to
			// FKR.
			if (noConstraints && edgeWeightProvider == null)
			{
				if (newNodes.get_P() || fromScratch)
				{
					LayerWithoutConstraints(graph, layers, layoutData);
				}
				else
				{
					FKR fallback = new FKR();
					fallback.VC(graph, layers, layoutData);
				}
				hider.O();
				return;
			}
			// Order matters: PrepareLayering fills initialLayers and the edge lists that
			// AddEdgeConstraints needs, and helperEdges must exist before helpers are added.
			PrepareLayering((zaldaNia.jalsaTro.Algorithms.Graph) graph, incrementalHints);
			helperEdges = UZL.S();
			AddEdgeConstraints(graph);
			KRR layerIds = UZL.S();
			AssignLayers(graph, layerIds, excludedNodes);
			// A graph edge whose ends share a layer triggers ResolveSameLayerEdges, which rewires
			// the helpers, and then a second solve.
			if (HasSameLayerEdge(graph, layerIds, excludedNodes))
			{
				ResolveSameLayerEdges(layerIds, reversedEdges);
				AssignLayers(graph, layerIds, excludedNodes);
			}
			CompactLayers(graph, layerIds);
			// Each existing layer keeps its position relative to its first member's new layer.
			// While that target exceeds the running index, layers.M is called at the running
			// index. For example, old layers solved to 0 and 3 give calls at indices 1 and 2.
			int layerIndex = 0;
			for (int i = 0; i < layerNodes.Length; i++)
			{
				VAR firstMember = ((TAR) groupMembers.O(layerNodes[i])).HA();
				int targetLayer = layerIds.F(firstMember);
				while (targetLayer > layerIndex)
				{
					layers.M(BIR.R, layerIndex);
					layerIndex++;
				}
				layerIndex++;
			}
			// Each new node goes to its solved layer index, with layers.M called at the end until
			// the list is long enough to hold that index.
			QE newNodeCursor = newNodes.YR();
			while (newNodeCursor.J)
			{
				VAR node = (VAR) newNodeCursor.T();
				int layer = layerIds.F(node);
				while (layer >= layers.V())
					layers.M(BIR.R, layers.V());
				layers.W(layer).J(node);
			}
			hider.O();
			nodesById.Z();
		}

		private void CompactLayers(JCR graph, KRR layerIds)
		{
			BXR layerConstraints = graph.IR(TLR.L);
			// Needs the anchors and layer edges from CreateConstraintGraph.
			if (layerEdges == null || layerAnchors == null || layerAnchors.Length < 2)
				return;
			// Dropping the layer edges and the inner anchors (source and sink stay) splits the
			// constraint graph, so each component holds nodes tied to each other only by edge or
			// node constraints.
			QE edgeCursor = layerEdges.YR();
			while (edgeCursor.J)
			{
				OXR edge = (OXR) edgeCursor.T();
				if (constraintGraph.WA(edge))
					constraintGraph.DR(edge);
			}
			for (int i = 1; i < layerAnchors.Length - 1; i++)
			{
				constraintGraph.FR(layerAnchors[i]);
			}
			TAR[] components = URR.R((zaldaNia.jalsaTro.Algorithms.Graph) constraintGraph);
			TAR[] componentNodes = new TAR[components.Length];
			for (int i = 0; i < components.Length; i++)
			{
				TAR component = components[i];
				componentNodes[i] = new TAR();
				for (IRR nodes = component.EA(); nodes.Q; nodes.P())
				{
					VAR node = nodes.IR;
					TAR members = (TAR) groupMembers.O(node);
					if (members != null)
						componentNodes[i].G((DRA) members);
				}
			}
			// bandStarts[b] is the smallest solved layer of any node whose TLR.L constraint names
			// band b through W.K. Band 0 is forced to start at 0, and bands no node names stay at
			// MaxValue and are skipped below.
			int[] bandStarts = new int[layerAnchors.Length - 1];
			for (int i = 0; i < bandStarts.Length; i++)
			{
				bandStarts[i] = int.MaxValue;
			}
			int maxLayer = 0;
			for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				int layer = layerIds.F(node);
				maxLayer = System.Math.Max(maxLayer, layer);
				ILR constraint = layerConstraints != null ? (ILR) layerConstraints.O(node) : null;
				if (constraint != null && constraint.W != null && constraint.W.K >= 0)
					bandStarts[constraint.W.K] = System.Math.Min(bandStarts[constraint.W.K], layer);
			}
			bandStarts[0] = 0;
			// Maps each layer to the band it falls in. Layers before a named band's start belong
			// to the previous named band. For starts [0, Max, 5]: band 1 is skipped, layers 0–4
			// get band 0, and layers 5 up to the maximum get band 2.
			int[] bandOfLayer = new int[maxLayer + 1];
			int lastAssigned = -1;
			int currentBand = 0;
			for (int band = 0; band < bandStarts.Length; band++)
			{
				int start = bandStarts[band];
				if (start == int.MaxValue)
					continue;
				for (int layer = lastAssigned + 1; layer < start; layer++)
				{
					bandOfLayer[layer] = currentBand;
				}
				currentBand = band;
				lastAssigned = start - 1;
			}
			for (int layer = lastAssigned + 1; layer < bandOfLayer.Length; layer++)
			{
				bandOfLayer[layer] = currentBand;
			}
			// A component lying wholly inside one band is moved up so its lowest layer meets the
			// band start. For example, with a minimum of 7 and a band start of 5, each member's
			// layer drops by 2. Components spanning bands or already at the start stay.
			for (int i = 0; i < componentNodes.Length; i++)
			{
				TAR nodesOfComponent = componentNodes[i];
				if (nodesOfComponent.Count == 0)
					continue;
				IRR members = nodesOfComponent.EA();
				int minLayer = layerIds.F(members.IR);
				int band = bandOfLayer[minLayer];
				bool singleBand = true;
				for (; members.Q; members.P())
				{
					int layer = layerIds.F(members.IR);
					if (bandOfLayer[layer] != band)
					{
						singleBand = false;
						break;
					}
					minLayer = System.Math.Min(minLayer, layer);
				}
				if (!singleBand)
					continue;
				int shift = minLayer - bandStarts[band];
				if (shift <= 0)
					continue;
				for (IRR nodes = nodesOfComponent.EA(); nodes.Q; nodes.P())
				{
					VAR node = nodes.IR;
					layerIds.P(node, layerIds.F(node) - shift);
				}
			}
		}

		/// <summary>
		/// Returns at the first edge with both ends in one layer, ignoring edges that touch an
		/// excluded node.
		/// </summary>
		private bool HasSameLayerEdge(JCR graph, KRR layerIds, KRR excluded)
		{
			if (skipSameLayerCheck)
				return false;
			for (PXR edges = graph.GA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				if (excluded != null && (excluded.K(edge.Q) || excluded.K(edge.P)))
					continue;
				if (layerIds.F(edge.Q) == layerIds.F(edge.P))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the edge constraints carried by helper nodes as direct edges between their two
		/// ends, now that the first solve gives each end a layer.
		/// </summary>
		private void ResolveSameLayerEdges(KRR layerIds, YXR reversed)
		{
			TAR sameLayerHelpers = new TAR();
			OOL firstEnds = new OOL();
			OOL secondEnds = new OOL();
			// Both successors of each helper are stored first, because the next loop hands each
			// helper to constraintGraph.FR and only the stored ends are used after that.
			for (IRR helpers = helperNodes.EA(); helpers.Q; helpers.P())
			{
				VAR helper = helpers.IR;
				IRR successors = helper.YR();
				VAR first = successors.IR;
				successors.P();
				VAR second = successors.IR;
				firstEnds.G(helper, first);
				secondEnds.G(helper, second);
			}
			for (IRR helpers = helperNodes.EA(); helpers.Q; helpers.P())
			{
				VAR helper = helpers.IR;
				constraintGraph.FR(helper);
			}
			// A layer edge is never reused as a replacement constraint, so a fresh edge is made
			// instead.
			COL anchorEdges = new COL((DRA) layerEdges);
			for (IRR helpers = helperNodes.EA(); helpers.Q; helpers.P())
			{
				VAR helper = helpers.IR;
				VAR first = (VAR) firstEnds.K(helper);
				VAR second = (VAR) secondEnds.K(helper);
				int firstLayer = layerIds.F(((TAR) groupMembers.O(first)).HA());
				int secondLayer = layerIds.F(((TAR) groupMembers.O(second)).HA());
				if (first == second)
					continue;
				// Ends in different layers get an edge from the earlier layer to the later, with
				// minimum length twice the layer gap, matching the length of 2 per layer step. For
				// layers 1 and 4 that is 6. A reusable existing edge keeps the larger of its old
				// and new values.
				if (firstLayer == secondLayer)
				{
					sameLayerHelpers.K((object) helper);
				}
				else if (firstLayer < secondLayer)
				{
					OXR edge = first.ER(second);
					if (edge == null || anchorEdges.Contains(edge))
					{
						edge = constraintGraph.GR(first, second);
						minLengths.P(edge, 2 * (secondLayer - firstLayer));
						edgeWeights.P(edge, 1);
					}
					else
					{
						minLengths.P(edge, System.Math.Max(minLengths.F(edge), 2 * (secondLayer - firstLayer)));
						edgeWeights.P(edge, System.Math.Max(edgeWeights.F(edge), 1));
					}
				}
				else
				{
					OXR edge = first.HR(second);
					if (edge == null || anchorEdges.Contains(edge))
					{
						edge = constraintGraph.GR(second, first);
						minLengths.P(edge, 2 * (firstLayer - secondLayer));
						edgeWeights.P(edge, 1);
					}
					else
					{
						minLengths.P(edge, System.Math.Max(minLengths.F(edge), 2 * (firstLayer - secondLayer)));
						edgeWeights.P(edge, System.Math.Max(edgeWeights.F(edge), 1));
					}
				}
			}
			// Ends that share a layer are ordered by the number KAR gives each constraint node.
			// The edge runs from the lower-numbered end to the other (first to second on a tie)
			// with minimum length 2.
			KRR order = constraintGraph.XL();
			KAR.W(KAR.R((zaldaNia.jalsaTro.Algorithms.Graph) constraintGraph), order);
			for (IRR helpers = sameLayerHelpers.EA(); helpers.Q; helpers.P())
			{
				VAR helper = helpers.IR;
				VAR first = (VAR) firstEnds.K(helper);
				int firstOrder = order.F(first);
				VAR second = (VAR) secondEnds.K(helper);
				int secondOrder = order.F(second);
				if (firstOrder > secondOrder)
				{
					OXR edge = first.HR(second);
					if (edge == null || anchorEdges.Contains(edge))
					{
						edge = constraintGraph.GR(second, first);
						minLengths.P(edge, 2);
						edgeWeights.P(edge, 1);
					}
					else
					{
						minLengths.P(edge, System.Math.Max(minLengths.F(edge), 2));
					}
				}
				else
				{
					OXR edge = first.ER(second);
					if (edge == null || anchorEdges.Contains(edge))
					{
						edge = constraintGraph.GR(first, second);
						minLengths.P(edge, 2);
						edgeWeights.P(edge, 1);
					}
					else
					{
						minLengths.P(edge, System.Math.Max(minLengths.F(edge), 2));
					}
				}
			}
			constraintGraph.AL(order);
		}

		/// <summary>
		/// Graphs whose LA is at least 1000 use TXR.R with the costs seen through EdgeCost and
		/// delete every edge it marks. Smaller graphs use the cycle-by-cycle method L.
		/// </summary>
		internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, BXR costs)
		{
			if (graph.LA >= 1000)
			{
				if (LRR.R(graph))
					return;
				NXR feedbackEdges = graph.RL();
				TXR.R(graph, feedbackEdges, (BXR) new SIR.EdgeCost(costs));
				for (PXR edges = graph.GA(); edges.Q; edges.P())
				{
					OXR edge = edges.UR;
					if (feedbackEdges.K(edge))
						graph.DR(edge);
				}
				graph.LL(feedbackEdges);
			}
			else
			{
				SIR.L(graph, costs);
			}
		}

		/// <summary>
		/// Unit costs are used when none are given. Each cycle found by TXR.S has its smallest
		/// remaining cost taken from every edge on it, and edges reaching 0 are deleted. For costs
		/// 3, 1 and 2 that leaves 2, 0 and 1, so only the middle edge goes. Zero-cost edges go at
		/// their first cycle.
		/// </summary>
		internal static void L(zaldaNia.jalsaTro.Algorithms.Graph graph, BXR costs)
		{
			if (LRR.R(graph))
				return;
			if (costs == null)
			{
				costs = MDL.S((object) 1);
			}
			NXR remainingCosts = UZL.W();
			for (PXR edges = graph.GA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				remainingCosts.P(edge, costs.F(edge));
			}
			YXR removedEdges = new YXR();
			YXR cycle;
			while (!(cycle = TXR.S(graph, true)).P)
			{
				// A one-edge cycle is a self-loop, so it is removed directly without touching any
				// costs.
				if (cycle.Count == 1)
				{
					OXR loop = cycle.QA();
					removedEdges.K((object) loop);
					graph.DR(loop);
					continue;
				}
				int minCost = int.MaxValue;
				for (PXR edges = cycle.ZA(); edges.Q; edges.P())
				{
					int cost = remainingCosts.F(edges.UR);
					if (cost < minCost)
						minCost = cost;
				}
				for (PXR edges = cycle.ZA(); edges.Q; edges.P())
				{
					OXR edge = edges.UR;
					int cost = remainingCosts.F(edge) - minCost;
					remainingCosts.P(edge, cost);
					if (cost == 0)
					{
						removedEdges.K((object) edge);
						graph.DR(edge);
					}
				}
			}
			// Deleted edges are then offered back in order of falling original cost through QR.
			// Each one is deleted again if LRR.R fails with it present, so expensive edges are the
			// most likely to survive.
			removedEdges.XA((IComparer) new SIR.AIR(costs));
			for (PXR edges = removedEdges.ZA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				graph.QR(edge);
				if (!LRR.R(graph))
					graph.DR(edge);
			}
		}

		private void AddEdgeConstraints(JCR graph)
		{
			helperNodes = new TAR();
			// For example, starting from 0, three edges of weight 1 bring heavyWeight to 13.
			// Intra-component edges are constrained before inter-component ones.
			heavyWeight = heavyWeight + 10;
			for (PXR edges = intraComponentEdges.ZA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				heavyWeight = heavyWeight + GetEdgeWeight(edge);
			}
			for (PXR edges = interComponentEdges.ZA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				heavyWeight = heavyWeight + GetEdgeWeight(edge);
			}
			for (PXR edges = intraComponentEdges.ZA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				AddEdgeConstraint(edge, graph);
			}
			for (PXR edges = interComponentEdges.ZA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				AddEdgeConstraint(edge, graph);
			}
		}

		private void AddEdgeConstraint(OXR edge, JCR graph)
		{
			// An edge inside one group yields no constraint.
			VAR from = (VAR) representatives.O(edge.Q);
			VAR to = (VAR) representatives.O(edge.P);
			if (from == to)
				return;
			NIA sourceRange = NIA.R(edge.Q, graph);
			NIA targetRange = NIA.R(edge.P, graph);
			// The test holds when the two ranges do not overlap. The edge then runs from the end
			// whose range comes first. For source range [0,0] and target [2,3], target.R() = 2
			// exceeds source.L() = 0, and 0 ≤ 3 points the edge from source to target.
			if (sourceRange.R() > targetRange.L() || targetRange.R() > sourceRange.L())
			{
				OXR constraintEdge;
				if (sourceRange.R() <= targetRange.L())
				{
					constraintEdge = constraintGraph.GR(from, to);
				}
				else
				{
					constraintEdge = constraintGraph.GR(to, from);
				}
				int weight = GetEdgeWeight(edge);
				edgeWeights.P(constraintEdge, weight);
				minLengths.P(constraintEdge, 2);
				return;
			}
			// With overlapping ranges, the first solve decides the direction: the end with the
			// smaller initial layer becomes the upper side of a helper, and equal layers make a
			// same-layer helper.
			int fromLayer = initialLayers.F(from);
			int toLayer = initialLayers.F(to);
			if (fromLayer < toLayer)
			{
				AddHelperNode(from, to, edge, false);
				return;
			}
			if (fromLayer != toLayer)
			{
				AddHelperNode(to, from, edge, false);
				return;
			}
			AddHelperNode(from, to, edge, true);
		}

		/// <summary>
		/// Without the XL provider each edge weighs 1, and negative weights are clamped, so -3
		/// becomes 0.
		/// </summary>
		private int GetEdgeWeight(OXR edge)
		{
			if (edgeWeightProvider != null)
			{
				return System.Math.Max(0, edgeWeightProvider.F(edge));
			}
			return 1;
		}

		/// <summary>
		/// The helper gets an edge to each end. The edge to upper has weight heavyWeight and
		/// minimum 0. The edge to lower carries the edge's weight with minimum 2, or heavyWeight
		/// with minimum 0 for same-layer pairs. helperEdges keeps the graph edge behind each
		/// helper.
		/// </summary>
		private void AddHelperNode(VAR upper, VAR lower, OXR edge, bool sameLayer)
		{
			VAR helper = constraintGraph.KR();
			helperNodes.K((object) helper);
			helperEdges.D(helper, edge);
			OXR upperEdge = constraintGraph.GR(helper, upper);
			edgeWeights.P(upperEdge, heavyWeight);
			minLengths.P(upperEdge, 0);
			OXR lowerEdge = constraintGraph.GR(helper, lower);
			int weight = GetEdgeWeight(edge);
			edgeWeights.P(lowerEdge, sameLayer ? heavyWeight : weight);
			minLengths.P(lowerEdge, sameLayer ? 0 : 2);
		}

		/// <summary>
		/// Looks one level through an MOR wrapper and then one level through a VOR wrapper before
		/// checking the layerer's type.
		/// </summary>
		private bool UsesCompatibleLayerer()
		{
			object layerer = coreLayerer;
			if (layerer is MOR)
			{
				layerer = ((MOR) layerer).XY;
			}
			if (layerer is VOR)
			{
				layerer = ((VOR) layerer).ZP;
			}
			bool compatible = layerer is TMR || layerer is LMR || layerer is VSR;
			return compatible;
		}

		/// <summary>
		/// Runs a first layering of the constraint graph with graph edges added as cheap edges, so
		/// that AddEdgeConstraint can orient edges whose ranges overlap.
		/// </summary>
		private void PrepareLayering(zaldaNia.jalsaTro.Algorithms.Graph graph, BXR incrementalHints)
		{
			initialLayers = constraintGraph.XL();
			interComponentEdges = new YXR();
			intraComponentEdges = new YXR();
			YXR reversed = new YXR();
			YXR addedEdges = new YXR();
			VDL hider = new VDL(constraintGraph);
			if (sourceNode != null)
				hider.F(sourceNode.DR());
			if (sinkNode != null)
				hider.F(sinkNode.DR());
			KRR componentIds = constraintGraph.XL();
			URR.R((zaldaNia.jalsaTro.Algorithms.Graph) constraintGraph, componentIds);
			NXR costs = UZL.W();
			// Pre-existing constraint edges cost graph.LA + 1 while added graph edges cost 1, so
			// cycle breaking in L deletes added edges before constraint edges. With an LA of 9,
			// constraint edges cost 10.
			int heavyCost = graph.LA + 1;
			for (PXR edges = constraintGraph.GA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				costs.P(edge, heavyCost);
			}
			NXR originalEdges = UZL.W();
			constraintGraph.WL(OriginalEdgesKey, originalEdges);
			for (PXR edges = graph.GA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				// Only edges with at least one hinted end are added. Each is classed as intra- or
				// inter-component using the component numbers taken before any graph edge was
				// added.
				if (!incrementalHints.K(edge.Q) && !incrementalHints.K(edge.P))
					continue;
				VAR from = (VAR) representatives.O(edge.Q);
				VAR to = (VAR) representatives.O(edge.P);
				if (from == to)
					continue;
				int fromComponent = componentIds.F(from);
				int toComponent = componentIds.F(to);
				OXR constraintEdge = constraintGraph.GR(from, to);
				originalEdges.D(constraintEdge, edge);
				costs.P(constraintEdge, 1);
				addedEdges.K((object) constraintEdge);
				if (fromComponent == toComponent)
				{
					intraComponentEdges.K((object) edge);
				}
				else
				{
					interComponentEdges.K((object) edge);
				}
			}
			SIR.L((zaldaNia.jalsaTro.Algorithms.Graph) constraintGraph, (BXR) costs);
			// After cycles are broken, each component's first node gets an edge from sourceNode,
			// joining the graph into one piece for the layerer.
			TAR[] components = URR.R((zaldaNia.jalsaTro.Algorithms.Graph) constraintGraph);
			for (int i = 0; i < components.Length; i++)
			{
				VAR first = components[i].HA();
				if (first == sourceNode)
					continue;
				constraintGraph.GR(sourceNode, first);
			}
			ISR layerer;
			if (UsesCompatibleLayerer())
			{
				layerer = coreLayerer;
			}
			else
			{
				layerer = new LMR();
			}
			FVA layering = new FVA(layerer);
			int maxLayer = layering.AC(constraintGraph, initialLayers, reversed);
			graph.ML(OriginalEdgesKey);
			// Edges the layering lists as reversed are passed to PR, and the graph-derived edges
			// still present are deleted, leaving only constraint edges for the later steps.
			for (PXR edges = reversed.ZA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				constraintGraph.PR(edge);
			}
			for (PXR edges = addedEdges.ZA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				if (constraintGraph.WA(edge))
					constraintGraph.DR(edge);
			}
			hider.O();
			if (sourceNode != null)
			{
				initialLayers.P(sourceNode, -1);
			}
			if (sinkNode != null)
			{
				initialLayers.P(sinkNode, maxLayer + 1);
			}
			constraintGraph.AL(componentIds);
		}

		/// <summary>
		/// componentFilter.O is called with each component number in turn before BAR.R runs with
		/// edgeWeights and minLengths. Each constraint node's value is then copied to each
		/// non-excluded member of its group. Nodes with no group, such as helpers and inner
		/// anchors, are skipped. VUR.MG turns these raw values into layerIds and the returned
		/// count.
		/// </summary>
		private int AssignLayers(JCR graph, KRR layerIds, KRR excluded)
		{
			KRR constraintLayers = constraintGraph.XL();
			KRR nodeLayers = graph.XL();
			KRR componentIds = constraintGraph.XL();
			int componentCount = URR.R((zaldaNia.jalsaTro.Algorithms.Graph) constraintGraph, componentIds);
			TDL componentFilter = new TDL(constraintGraph, componentIds);
			int component = 0;
			while (component < componentCount)
			{
				componentFilter.O((object) component);
				BAR.R((zaldaNia.jalsaTro.Algorithms.Graph) constraintGraph, constraintLayers, (BXR) edgeWeights, (BXR) minLengths);
				for (IRR nodes = constraintGraph.CA(); nodes.Q; nodes.P())
				{
					VAR node = nodes.IR;
					int layer = constraintLayers.F(node);
					TAR members = (TAR) groupMembers.O(node);
					if (members == null)
						continue;
					for (IRR memberCursor = members.EA(); memberCursor.Q; memberCursor.P())
					{
						VAR member = memberCursor.IR;
						if (excluded != null && excluded.K(member))
							continue;
						nodeLayers.P(member, layer);
					}
				}
				component++;
			}
			int layerCount = new VUR().MG(graph, nodeLayers, layerIds);
			graph.AL(nodeLayers);
			constraintGraph.AL(constraintLayers);
			constraintGraph.AL(componentIds);
			componentFilter.P();
			return layerCount;
		}

		/// <summary>
		/// Passes the work to the core layerer, wrapped in an MOR unless it already is one, and
		/// returns the resulting layer count.
		/// </summary>
		private int LayerWithoutConstraints(JCR graph, HTR layers, ETR layoutData)
		{
			if (coreLayerer is MOR)
			{
				coreLayerer.VC(graph, layers, layoutData);
				return layers.V();
			}
			new MOR(coreLayerer).VC(graph, layers, layoutData);
			return layers.V();
		}

		/// <summary>
		/// Throws ArgumentException when LRR.R fails for the constraint graph.
		/// </summary>
		protected virtual void WG()
		{
			if (!LRR.R(constraintGraph))
			{
				throw new ArgumentException("Circular constraints detected");
			}
		}

		/// <summary>
		/// True when the graph has TLR layer constraints, or when any node's id, or the node itself
		/// without one, has a non-null entry in the constraint provider.
		/// </summary>
		private bool HasConstraints(JCR graph)
		{
			if (TLR.LR(graph) != null)
				return true;
			if (constraintProvider == null)
				return false;
			BXR nodeIds = graph.IR(ODR.R);
			for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				object id = nodeIds != null && nodeIds.O(node) != null ? nodeIds.O(node) : node;
				FXR constraints = (FXR) constraintProvider.O(id);
				if (constraints != null)
					return true;
			}
			return false;
		}

		/// <summary>
		/// True when QAR.R finds a non-empty path in either direction.
		/// </summary>
		private bool AreConnected(VAR first, VAR second)
		{
			YXR path = QAR.R((zaldaNia.jalsaTro.Algorithms.Graph) constraintGraph, first, second, true);
			if (path != null && !path.P)
				return true;
			path = QAR.R((zaldaNia.jalsaTro.Algorithms.Graph) constraintGraph, second, first, true);
			return path != null && !path.P;
		}

		/// <summary>
		/// Builds the anchor chain, ties each node between the anchors around its range, and
		/// applies node constraints: some move a node's group into source or sink, some become
		/// weighted edges, and same-layer ones merge groups.
		/// </summary>
		private void CreateConstraintGraph(JCR graph)
		{
			BXR nodeIds = graph.IR(ODR.R);
			sourceNode = constraintGraph.KR();
			groupMembers.D(sourceNode, new TAR());
			sinkNode = constraintGraph.KR();
			groupMembers.D(sinkNode, new TAR());
			layerEdges = new KRA();
			TLR layerConstraints = TLR.LR(graph);
			layerAnchors = null;
			int anchorCount = 0;
			// With more than one TLR group there are Count + 1 anchors. For a Count of 3 this
			// gives source→a1 with minimum 1, a1→a2 with minimum 2 and a2→sink with minimum 1, all
			// with weight 0, leaving odd positions free between bands.
			if (layerConstraints != null && layerConstraints.Z.Count > 1)
			{
				anchorCount = layerConstraints.Z.Count;
				layerAnchors = new VAR[anchorCount + 1];
				layerAnchors[0] = sourceNode;
				layerAnchors[anchorCount] = sinkNode;
				for (int i = 1; i < anchorCount; i++)
				{
					layerAnchors[i] = constraintGraph.KR();
					OXR anchorEdge = constraintGraph.GR(layerAnchors[i - 1], layerAnchors[i]);
					if (i == 1)
					{
						minLengths.P(anchorEdge, 1);
					}
					else
					{
						minLengths.P(anchorEdge, 2);
					}
					edgeWeights.P(anchorEdge, 0);
				}
				OXR lastEdge = constraintGraph.GR(layerAnchors[anchorCount - 1], layerAnchors[anchorCount]);
				minLengths.P(lastEdge, 1);
				edgeWeights.P(lastEdge, 0);
			}
			else
			{
				// Without band constraints the chain is one source→sink edge with minimum 0,
				// recorded as a layer edge.
				layerAnchors = new VAR[2];
				layerAnchors[0] = sourceNode;
				layerAnchors[1] = sinkNode;
				OXR anchorEdge = constraintGraph.GR(layerAnchors[0], layerAnchors[1]);
				layerEdges.K(anchorEdge);
				minLengths.P(anchorEdge, 0);
				edgeWeights.P(anchorEdge, 0);
				anchorCount = 1;
			}
			FXR sameLayerConstraints = new FXR();
			FXR relativeConstraints = new FXR();
			for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				VAR representative = GetRepresentative(node);
				NIA range = NIA.R(node, graph);
				// range.R() picks the anchor before the node and range.L() + 1 the anchor after
				// it. The minimum length is 1 for inner anchors and 0 against source or sink, and
				// those 0-length edges are the ones recorded in layerEdges.
				OXR edge = constraintGraph.GR(layerAnchors[range.R()], representative);
				int minLength;
				if (range.R() != 0)
				{
					minLength = 1;
				}
				else
				{
					minLength = 0;
					layerEdges.K(edge);
				}
				minLengths.P(edge, minLength);
				edgeWeights.P(edge, 0);
				edge = constraintGraph.GR(representative, layerAnchors[range.L() + 1]);
				if (range.L() != layerAnchors.Length - 2)
				{
					minLength = 1;
				}
				else
				{
					minLength = 0;
					layerEdges.K(edge);
				}
				minLengths.P(edge, minLength);
				edgeWeights.P(edge, 0);
				YVA topConstraint = null;
				YVA bottomConstraint = null;
				object id = nodeIds != null && nodeIds.O(node) != null ? nodeIds.O(node) : node;
				if (constraintProvider == null)
					continue;
				FXR constraints = (FXR) constraintProvider.O(id);
				if (constraints == null)
					continue;
				for (ZY cursor = constraints.QR(); cursor.Q; cursor.P())
				{
					object item = cursor.AR;
					if (!(item is YVA))
						continue;
					YVA constraint = (YVA) item;
					VAR other = (VAR) nodesById.K(constraint.R());
					NIA otherRange = NIA.R(other, graph);
					// Only YVA items count, chosen by U(). Kind 2 applies when the range starts at
					// band 0, and kind -2 when it ends at band anchorCount - 1; each keeps the
					// highest get_O. Kinds 1 and -1 are queued when the two ranges allow their
					// order. Kind 0 is queued when the ranges overlap: [0,2] and [1,3] give max 1
					// ≤ min 2.
					switch (constraint.U())
					{
						case 2:
							if (range.R() == 0 && (topConstraint == null || topConstraint.get_O() < constraint.get_O()))
								topConstraint = constraint;
							break;
						case 1:
							if (range.L() <= otherRange.L())
							{
								relativeConstraints.K((object) new SIR.LIR(node, constraint));
								heavyWeight = heavyWeight + constraint.S();
							}
							break;
						case 0:
						{
							int lowest = System.Math.Max(range.R(), otherRange.R());
							int highest = System.Math.Min(range.L(), otherRange.L());
							if (lowest <= highest)
								sameLayerConstraints.K((object) new SIR.LIR(node, constraint));
							break;
						}
						case -1:
							if (otherRange.R() <= range.L())
							{
								relativeConstraints.K((object) new SIR.LIR(node, constraint));
								heavyWeight = heavyWeight + constraint.S();
							}
							break;
						case -2:
							if (range.L() == anchorCount - 1 && (bottomConstraint == null || bottomConstraint.get_O() < constraint.get_O()))
								bottomConstraint = constraint;
							break;
						default:
							break;
					}
				}
				TAR members = (TAR) groupMembers.O(representative);
				VAR target = null;
				// With both kinds 2 and -2 present, the one with the larger get_O wins, and ties
				// go to sinkNode. The whole group then joins the target's group and its
				// representative is passed to FR.
				if (topConstraint != null && bottomConstraint != null)
				{
					target = topConstraint.get_O() <= bottomConstraint.get_O() ? sinkNode : sourceNode;
				}
				else if (topConstraint != null)
				{
					target = sourceNode;
				}
				else if (bottomConstraint != null)
				{
					target = sinkNode;
				}
				if (target == null)
					continue;
				TAR targetMembers = (TAR) groupMembers.O(target);
				if (members != null)
				{
					for (IRR memberCursor = members.EA(); memberCursor.Q; memberCursor.P())
					{
						VAR member = memberCursor.IR;
						targetMembers.K((object) member);
						representatives.D(member, target);
					}
				}
				constraintGraph.FR(representative);
			}
			// Queued relative constraints become edges: kind -1 runs from the node's group to the
			// other's, and kind 1 the reverse. Each has minimum length twice gq.L(), weight gq.S()
			// and cost get_O. Every other edge costs maxCost × (LA + 1), so L breaks cycles
			// through relative edges first. A maximum of 5 and an LA of 20 give 105.
			if (!relativeConstraints.P)
			{
				NXR constraintCosts = UZL.W();
				int maxCost = 1;
				for (ZY cursor = relativeConstraints.QR(); cursor.Q; cursor.P())
				{
					SIR.LIR constraint = (SIR.LIR) cursor.AR;
					VAR from = GetRepresentative(constraint.gp);
					VAR other = (VAR) nodesById.K(constraint.gq.R());
					VAR to = GetRepresentative(other);
					OXR constraintEdge = null;
					if (from == to || to == null)
						continue;
					if (constraint.R() == -1)
					{
						constraintEdge = constraintGraph.GR(from, to);
					}
					else if (constraint.R() == 1)
					{
						constraintEdge = constraintGraph.GR(to, from);
					}
					if (constraintEdge == null)
						continue;
					constraintCosts.P(constraintEdge, constraint.L());
					maxCost = System.Math.Max(maxCost, constraint.L());
					minLengths.P(constraintEdge, constraint.gq.L() * 2);
					edgeWeights.P(constraintEdge, constraint.gq.S());
				}
				maxCost = maxCost * (constraintGraph.LA + 1);
				for (PXR edges = constraintGraph.GA(); edges.Q; edges.P())
				{
					OXR edge = edges.UR;
					if (constraintCosts.F(edge) == 0)
						constraintCosts.P(edge, maxCost);
				}
				SIR.L((zaldaNia.jalsaTro.Algorithms.Graph) constraintGraph, (BXR) constraintCosts);
			}
			if (sameLayerConstraints.P)
				return;
			// Same-layer constraints are handled in falling get_O order. A pair already linked by
			// a path either way is left apart. Otherwise the edges from merged.QR() get kept as
			// first end and those from merged.ZR() as second end, members move to kept, and
			// sourceNode or sinkNode follow kept if merged was one of them.
			sameLayerConstraints.XA((IComparer) new SIR.RIR());
			for (ZY cursor = sameLayerConstraints.QR(); cursor.Q; cursor.P())
			{
				SIR.LIR constraint = (SIR.LIR) cursor.AR;
				VAR kept = GetRepresentative(constraint.gp);
				VAR other = (VAR) nodesById.K(constraint.gq.R());
				VAR merged = GetRepresentative(other);
				if (kept == merged || merged == null)
					continue;
				if (AreConnected(kept, merged))
					continue;
				YXR edgesToMove = new YXR(merged.QR());
				for (PXR edges = edgesToMove.ZA(); edges.Q; edges.P())
				{
					OXR edge = edges.UR;
					constraintGraph.YR(edge, kept, edge.P);
				}
				edgesToMove = new YXR(merged.ZR());
				for (PXR edges = edgesToMove.ZA(); edges.Q; edges.P())
				{
					OXR edge = edges.UR;
					constraintGraph.YR(edge, edge.Q, kept);
				}
				TAR mergedMembers = (TAR) groupMembers.O(merged);
				TAR keptMembers = (TAR) groupMembers.O(kept);
				if (mergedMembers != null)
				{
					for (IRR memberCursor = mergedMembers.EA(); memberCursor.Q; memberCursor.P())
					{
						VAR member = memberCursor.IR;
						keptMembers.K((object) member);
						representatives.D(member, kept);
					}
				}
				if (merged == sinkNode)
				{
					sinkNode = kept;
				}
				if (merged == sourceNode)
				{
					sourceNode = kept;
				}
				constraintGraph.FR(merged);
			}
		}

		/// <summary>
		/// A node without a representative gets a new constraint node and a one-member group. Nodes
		/// of existing layers already map to their layer's node from VC.
		/// </summary>
		private VAR GetRepresentative(VAR node)
		{
			if (node == null)
				return null;
			VAR representative = (VAR) representatives.O(node);
			if (representative == null)
			{
				representative = constraintGraph.KR();
				representatives.D(node, representative);
				TAR members = new TAR();
				members.K((object) node);
				groupMembers.D(representative, members);
			}
			return representative;
		}

		/// <summary>
		/// Passes the integer costs to TXR.R as doubles.
		/// </summary>
		private sealed class EdgeCost : UB
		{
			private readonly BXR costs;

			public EdgeCost(BXR costs)
			{
				this.costs = costs;
			}

			public override double G(object edge)
			{
				return costs.F(edge);
			}
		}

		/// <summary>
		/// Sorts constraint pairs by falling get_O, so stronger same-layer constraints merge first.
		/// </summary>
		internal sealed class RIR : IComparer
		{
			public RIR()
			{
			}

			public int Compare(object o1, object o2)
			{
				SIR.LIR first = (SIR.LIR) o1;
				SIR.LIR second = (SIR.LIR) o2;
				if (first.L() > second.L())
					return -1;
				if (first.L() < second.L())
					return 1;
				return 0;
			}
		}

		/// <summary>
		/// Sorts edges by falling value, so L offers the costliest deleted edges back first.
		/// </summary>
		internal sealed class AIR : IComparer
		{
			private BXR values;

			internal AIR(BXR values)
			{
				this.values = values;
			}

			public int Compare(object o1, object o2)
			{
				int first = values.F(o1);
				int second = values.F(o2);
				if (first > second)
					return -1;
				if (first < second)
					return 1;
				return 0;
			}
		}

		/// <summary>
		/// Pairs a node with one of its constraints. R() gives the constraint kind from U() and L()
		/// gives get_O.
		/// </summary>
		internal class LIR
		{
			internal VAR gp;
			internal YVA gq;

			internal LIR(VAR node, YVA constraint)
			{
				gp = node;
				gq = constraint;
			}

			internal virtual sbyte R()
			{
				return gq.U();
			}

			internal virtual int L()
			{
				return gq.get_O();
			}
		}
	}
}
