/*
 * Assigns each node's edges to port candidates and fixes the resulting port constraints, in two
 * passes over the graph. T runs OptimizeNode for every node: it builds a flow network from a
 * source through one node per edge and per candidate to a sink, runs UN.F on it, and stores the
 * chosen candidates per node in candidatesByNode. The override h runs later for a single node,
 * with the in-edge and out-edge orders. It either spreads those stored candidates over four sides
 * in edge order, hands the node to S, or uses each edge's first candidate. AssignPort is where a
 * candidate turns into a constraint and, when the candidate's h is set, an end point.
 */
using System.Collections;

namespace zaldaNia.Layout.Hierarchic.Incremental 
{

	/// <summary> 
	/// Assigns the edges of each node to port candidates, using a minimum cost flow
	/// after layering and distributing the edges over the sides of the node after sequencing.
	/// </summary> 
	public partial class PortCandidateOptimizer : vr 
	{
		/// <summary>
		/// Eight shared constraint instances, one weak and one strong per Mx value.
		/// IsPredefinedConstraint compares by reference, so only these exact objects count as
		/// predefined.
		/// </summary>
		private static readonly MF weakSouth;
		private static readonly MF weakNorth;
		private static readonly MF weakWest;
		private static readonly MF weakEast;
		private static readonly MF strongSouth;
		private static readonly MF strongNorth;
		private static readonly MF strongWest;
		private static readonly MF strongEast;

		private bool deterministic;
		private double costFactor;
		private double mediumPenalty;
		private double highPenalty;
		//candidates assigned to the edges of each node during layering
		private Nw candidatesByNode;

		/// <summary> 
		/// Whether the random search uses a fixed seed. 
		/// </summary> 
		public virtual bool Deterministic
		{ 
			get
			{ 
				return deterministic;
			}
			set
			{ 
				deterministic = value;
			}
		}

		/// <summary> 
		/// Factor of the cost of candidates that point against the edge direction. 
		/// </summary> 
		public virtual double CostFactor
		{ 
			get
			{ 
				return costFactor;
			}
			set
			{ 
				costFactor = value;
			}
		}

		/// <summary>
		/// Set to 10 by the constructor.
		/// </summary>
		public virtual double MediumPenalty
		{ 
			get
			{ 
				return mediumPenalty;
			}
			set
			{ 
				mediumPenalty = value;
			}
		}

		/// <summary>
		/// Set to 100 by the constructor.
		/// </summary>
		public virtual double HighPenalty
		{ 
			get
			{ 
				return highPenalty;
			}
			set
			{ 
				highPenalty = value;
			}
		}

		public PortCandidateOptimizer()
		{
			mediumPenalty = 10d;
			costFactor = 1d;
			highPenalty = 100d;
			deterministic = true;
		}

		/// <summary>
		/// Builds the eight constraints once, pairing each of the four Mx values with false for the
		/// weak copy and true for the strong copy.
		/// </summary>
		static PortCandidateOptimizer()
		{
			weakSouth = new MF(Mx.j, false);
			weakNorth = new MF(Mx.t, false);
			weakWest = new MF(Mx.R, false);
			weakEast = new MF(Mx.K, false);
			strongSouth = new MF(Mx.j, true);
			strongNorth = new MF(Mx.t, true);
			strongWest = new MF(Mx.R, true);
			strongEast = new MF(Mx.K, true);
		}

		private static bool IsFlaggedEdge(Lz edge, YP layoutData)
		{
			return layoutData.In(edge).Q;
		}

		/// <summary>
		/// True when both end nodes of the edge have the same g value in their layout data.
		/// </summary>
		private static bool IsSameLayerEdge(Lz edge, YP layoutData)
		{
			return layoutData.IS(edge.e).g == layoutData.IS(edge.c).g;
		}

		/// <summary>
		/// Which OD flags count as lateral depends on the axis of Q. Vertical orientations test
		/// OD.S and OD.W, horizontal ones test OD.n and OD.g, and any other wF value gives false.
		/// </summary>
		private bool HasLateralDirection(Ow candidate)
		{
			wF orientation = Q;
			if (orientation == wF.BottomToTop || orientation == wF.TopToBottom)
				return candidate.g(OD.S) || candidate.g(OD.W);
			if (orientation == wF.LeftToRight || orientation == wF.RightToLeft)
				return candidate.g(OD.n) || candidate.g(OD.g);
			return false;
		}

		/// <summary>
		/// True when the candidate allows none of the directions in the mask that
		/// GetOtherDirectionsMask returns for the opposite end.
		/// </summary>
		private bool PointsOnlyAgainstFlow(bool outgoing, Ow candidate)
		{
			return !candidate.g((OD)GetOtherDirectionsMask(!outgoing));
		}

		/// <summary>
		/// Returns the single direction flag that edges of the given kind take under the
		/// orientation. Outgoing edges under LeftToRight give 4, and incoming ones give 8.
		/// TopToBottom and any unlisted value fall to the default branch.
		/// </summary>
		private static int GetFlowDirection(wF orientation, bool outgoing)
		{
			if (outgoing)
			{
				switch (orientation)
				{
					case wF.LeftToRight:
						return 4;
					case wF.BottomToTop:
						return 1;
					case wF.RightToLeft:
						return 8;
					default:
						return 2;
				}
			}
			switch (orientation)
			{
				case wF.LeftToRight:
					return 8;
				case wF.BottomToTop:
					return 2;
				case wF.RightToLeft:
					return 4;
				default:
					return 1;
			}
		}

		private bool AllowsFlowDirection(bool outgoing, Ow candidate)
		{
			return candidate.g((OD)GetFlowDirection(Q, outgoing));
		}

		/// <summary>
		/// Compares the L value of the candidates mapped to the far ends of the node's arcs. Arcs
		/// with no mapped candidate are skipped, so a node with zero or one mapped candidate yields
		/// true.
		/// </summary>
		private static bool HaveSameDirection(NF node, Lh candidateMap)
		{
			Ow previous = null;
			for (NL edges = node.pp(); edges.D; edges.Ph())
			{
				Ow candidate = (Ow)candidateMap.N(edges.Y.c);
				if (candidate == null)
					continue;
				if (previous != null && previous.L != candidate.L)
					return false;
				previous = candidate;
			}
			return true;
		}

		/// <summary>
		/// Stops and returns true as soon as found holds more than one candidate whose l(Q) shares
		/// a bit with directionMask.
		/// </summary>
		private bool HasSeveralCandidatesInDirection(NF node, Lh candidateMap, int directionMask)
		{
			Bc found = new Br(8);
			for (NL edges = node.pp(); edges.D; edges.Ph())
			{
				Ow candidate = (Ow)candidateMap.N(edges.Y.c);
				if (candidate == null)
					continue;
				int direction = (int)candidate.l(Q);
				if ((directionMask & direction) != 0)
					found.Add(candidate);
				if (found.B > 1)
					return true;
			}
			return false;
		}

		/// <summary>
		/// True only for the four single flags 1, 2, 4 and 8.
		/// </summary>
		private static bool HasSingleDirection(Ow candidate)
		{
			int direction = (int)candidate.L;
			return direction == 4 || direction == 8 || direction == 1 || direction == 2;
		}

		/// <summary>
		/// Lower cost is better. A candidate whose h is set starts at 0.5, any other at 0.
		/// Same-layer edges add 2 when the candidate allows the direction for !sameLayerDirection
		/// and 4 when it allows the other one. Other edges pay most when the candidate points only
		/// against the flow: with CostFactor 1 and an unflagged edge, 5 + 6 = 11, or 11.5 when h is
		/// set. A candidate that allows the flow direction adds nothing, and any other candidate
		/// adds 1.
		/// </summary>
		private double GetCandidateCost(Ow candidate, bool outgoing, bool flagged, bool sameLayer, bool sameLayerDirection)
		{
			double cost = candidate.h ? 0.5 : 0d;
			if (sameLayer)
			{
				if (AllowsFlowDirection(!sameLayerDirection, candidate))
					return cost + 2d;
				if (AllowsFlowDirection(sameLayerDirection, candidate))
					return cost + 4d;
				return cost;
			}
			if (PointsOnlyAgainstFlow(outgoing, candidate))
			{
				int penalty = flagged ? 3 : 5;
				return cost + penalty + 6d * CostFactor;
			}
			if (AllowsFlowDirection(outgoing, candidate))
				return cost;
			return cost + 1d;
		}

		/// <summary>
		/// Network shape: source → one node per edge (capacity 1) → candidate node → sink. Each
		/// edge node also has a direct arc to the sink costing 100000, so every edge can carry its
		/// unit of flow even when no candidate fits. Such an edge is later detected by that cost.
		/// </summary>
		private void OptimizeNode(NF node, BI graph, YP layoutData, kQ constraints)
		{
			zaldaNia.jalsaTro.Algorithms.Graph flowGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			NF source = flowGraph.m();
			NF sink = flowGraph.m();
			Ng capacities = BS.N();
			Ng costs = BS.N();
			Nw candidateOfNode = BS.o();
			Lh candidateSets = graph.PW(OM.W);
			NB sharedNodes = new NB();
			// Each entry of the node's OM candidate set becomes one shared node. Its sink arc has
			// capacity entry.Q, which limits how many edges can use that entry.
			if (candidateSets != null && candidateSets.N(node) != null)
			{
				OM candidateSet = (OM)candidateSets.N(node);
				BB entries = candidateSet.N;
				while (entries.l)
				{
					OM.bC entry = (OM.bC)entries.u();
					NF candidateNode = flowGraph.m();
					candidateOfNode.N(candidateNode, entry.J);
					sharedNodes.Add(candidateNode);
					Lz toSink = flowGraph.U(candidateNode, sink);
					capacities.k(toSink, entry.Q);
					costs.p(toSink, OL.wi.P(1000d, 6d * (1d + entry.J.P), 503, 423));
				}
			}

			Ng edgeNodes = BS.N();
			for (NL edges = node.z(); edges.D; edges.Ph())
			{
				Lz edge = edges.Y;
				cB edgeData = layoutData.In(edge);
				bool flagged = IsFlaggedEdge(edge, layoutData);
				bool outgoing = OL.wi.O<object, object>(edge.e, node, 460, 412);
				bool sameLayer = IsSameLayerEdge(edge, layoutData);
				bool sameLayerDirection = layoutData.In(edge).V;
				BO edgeCandidates = outgoing ? edgeData.W : edgeData.t;
				bool hasEdgeCandidates = edgeCandidates != null && !edgeCandidates.H;
				// When sharedNodes.H holds and the edge lists no candidates of its own, the edge
				// gets no node. The result loop then skips it too.
				if (sharedNodes.H && !hasEdgeCandidates)
					continue;

				NF edgeNode = flowGraph.m();
				edgeNodes.N(edge, edgeNode);
				Lz arc = flowGraph.U(source, edgeNode);
				capacities.k(arc, 1);
				costs.p(arc, 0d);
				arc = flowGraph.U(edgeNode, sink);
				capacities.k(arc, 1);
				costs.p(arc, 100000d);
				BT candidateNodes = new BT();
				if (hasEdgeCandidates)
				{
					BB candidates = edgeCandidates.V();
					while (candidates.l)
					{
						Ow candidate = (Ow)candidates.u();
						// CandidateKey wraps the candidate by reference, so a candidate listed
						// twice for the same edge reuses one flow node.
						NF candidateNode = (NF)candidateNodes.kM(CandidateKey.Create(candidate));
						if (candidateNode == null)
						{
							candidateNode = flowGraph.m();
							candidateNodes.O(CandidateKey.Create(candidate), candidateNode);
							candidateOfNode.N(candidateNode, candidate);
							arc = flowGraph.U(candidateNode, sink);
							// Per-edge candidate nodes have unlimited sink capacity. The limit for
							// them comes from the capacity-1 arc out of the edge node.
							capacities.k(arc, int.MaxValue);
							double cost = OL.wi.P(1000d, 6d * (1d + candidate.P), 719, 671);
							costs.p(arc, cost);
						}
						arc = flowGraph.U(edgeNode, candidateNode);
						capacities.k(arc, 1);
						costs.p(arc, OL.wi.P(1000d, GetCandidateCost(candidate, outgoing, flagged, sameLayer, sameLayerDirection), 184, 232));
					}
				}
				if (!sharedNodes.H)
				{
					for (NM shared = sharedNodes.w(); shared.D; shared.Ph())
					{
						NF sharedNode = shared.O;
						Ow sharedCandidate = (Ow)candidateOfNode.N(sharedNode);
						NF matchingNode = (NF)candidateNodes.kM(CandidateKey.Create(sharedCandidate));
						// An edge with its own candidates links to a shared node only when it also
						// lists that same candidate. An edge without candidates links to every
						// shared node.
						if (hasEdgeCandidates && matchingNode == null)
							continue;
						arc = flowGraph.U(edgeNode, sharedNode);
						capacities.k(arc, 1);
						costs.p(arc, OL.wi.P(1000d, GetCandidateCost(sharedCandidate, outgoing, flagged, sameLayer, sameLayerDirection), 284, 332));
						if (matchingNode != null && flowGraph.PF(matchingNode))
							flowGraph.B(matchingNode);
					}
				}
			}

			Ng flow = BS.N();
			UN.F(flowGraph, source, sink, capacities, costs, flow, null);
			wF orientation = Q;
			we mirror = r;
			bool complete = true;
			BO assigned = new BM();
			// Reads the result. For each edge node the first arc listed by pp() that carries flow
			// decides the candidate, then the loop breaks.
			for (NL edges = node.z(); edges.D; edges.Ph())
			{
				Lz edge = edges.Y;
				NF edgeNode = (NF)edgeNodes.N(edge);
				if (edgeNode == null)
					continue;
				bool outgoing = OL.wi.O<object, object>(edge.e, node, 446, 494);
				for (NL arcs = edgeNode.pp(); arcs.D; arcs.Ph())
				{
					if (flow.k(arcs.Y) <= 0)
						continue;
					// Only the direct sink arc is built with cost 100000. Flow on an arc costing
					// that much or more means this edge got no candidate, so the whole node is
					// stored as null below.
					if (!(costs.p(arcs.Y) < 100000d))
					{
						complete = false;
						break;
					}
					Ow candidate = (Ow)candidateOfNode.N(arcs.Y.c);
					assigned.Add(candidate);
					// A constraint is written only when the choice carries information: the
					// candidate points only against the flow, or it has a single direction shared
					// by all mapped candidates, or a same-layer edge got a lateral candidate.
					if (PointsOnlyAgainstFlow(outgoing, candidate)
						|| HasSingleDirection(candidate) && HaveSameDirection(edgeNode, candidateOfNode)
						|| IsSameLayerEdge(edge, layoutData) && HasLateralDirection(candidate))
					{
						// Strong needs h set on the candidate and no second candidate at this edge
						// node in the same l(orientation) direction.
						bool strong = candidate.h && !HasSeveralCandidatesInDirection(edgeNode, candidateOfNode, (int)candidate.l(orientation));
						if (strong)
						{
							double x = candidate.B(orientation, mirror);
							double y = candidate.A(orientation, mirror);
							if (outgoing)
								graph.f(edge, new LO(x, y));
							else
								graph.d(edge, new LO(x, y));
						}
						constraints.PQ(edge, outgoing, GetPortConstraint(candidate, outgoing, strong));
					}
					break;
				}
			}
			if (complete)
				candidatesByNode.N(node, assigned);
			else
				candidatesByNode.N(node, null);
		}

		/// <summary>
		/// Must run before h for the same graph, because h reads candidatesByNode. The map is
		/// rebuilt on every call.
		/// </summary>
		public override void T(BI graph, Yr layers, YP layoutData, kQ constraints)
		{
			candidatesByNode = BS.o();
			for (NM nodes = graph.xm(); nodes.D; nodes.Ph())
				OptimizeNode(nodes.O, graph, layoutData, constraints);
		}

		internal static bool IsPredefinedConstraint(MF constraint)
		{
			if (constraint == null)
				return false;
			return constraint == strongNorth || constraint == weakNorth
				|| constraint == strongSouth || constraint == weakSouth
				|| constraint == strongWest || constraint == weakWest
				|| constraint == strongEast || constraint == weakEast;
		}

		protected virtual Lh GetCandidateSets(BI graph)
		{
			return graph.PW(OM.W);
		}

		private static OM.bS GetCandidateSetInfo(Lh candidateSets, NF node)
		{
			if (candidateSets == null)
				return null;
			OM candidateSet = (OM)candidateSets.N(node);
			if (candidateSet == null)
				return null;
			return candidateSet.E();
		}

		/// <summary>
		/// Returns at once for a node where E is 0. The edges' own candidates are counted into
		/// candidateCount, and surplus counts the candidates beyond the first on each edge: lists
		/// of 3 and 1 give candidateCount 4 and surplus 2.
		/// </summary>
		protected override void h(NF node, IComparer inEdgeOrder, IComparer outEdgeOrder, BI graph, YP layoutData, kQ constraints)
		{
			if (node.E == 0)
				return;

			int candidateCount = 0;
			int surplus = 0;
			for (NL edges = node.z(); edges.D; edges.Ph())
			{
				Lz edge = edges.Y;
				BO candidates = OL.wi.O<object, object>(edge.c, node, 223, 143) ? layoutData.In(edge).t : layoutData.In(edge).W;
				if (candidates != null)
				{
					int count = candidates.B;
					candidateCount += count;
					if (count > 1)
						surplus += count - 1;
				}
			}

			// The in-edges are sorted with inEdgeOrder. The out-edges are sorted with outEdgeOrder
			// and then passed through o() before being turned into an array.
			Lz[] inEdges = new NY(node.pM()).U();
			Lj.T(inEdges, inEdgeOrder);
			NY outEdgeList = new NY(node.pp());
			outEdgeList.fV(outEdgeOrder);
			outEdgeList.o();
			Lz[] outEdges = outEdgeList.U();

			// Applies only when no edge has candidates of its own and T stored a list for this
			// node. If that list's size B differs from the node's E, the node is left untouched.
			if (candidateCount == 0 && candidatesByNode != null && candidatesByNode.N(node) != null)
			{
				BO assigned = (BO)candidatesByNode.N(node);
				if (assigned.B != node.E)
					return;

				BM[] sides = new BM[4];
				for (int side = 0; side < 4; side++)
					sides[side] = new BM();
				LF undirected = new LF();
				BB assignedCandidates = assigned.V();
				while (assignedCandidates.l)
				{
					Ow candidate = (Ow)assignedCandidates.u();
					if (HasSingleDirection(candidate))
					{
						// Single-direction candidates are sorted into four buckets by side index.
						// The code names index 0 north, 1 east, 2 south and 3 west. The other
						// candidates are kept apart as undirected.
						int side = GetSideIndex(1, 2, 1, 4, 8, 2, candidate);
						sides[side].Add(candidate);
					}
					else
						undirected.Add(candidate);
				}

				int westCount = sides[3].Count;
				int eastCount = sides[1].Count;
				// Each in-edge that side 0 cannot take either pulls in an undirected candidate for
				// side 0, or, once none are left, lowers the larger of westCount and eastCount
				// (eastCount on a tie). Example: west 2, east 3, two missing: east goes to 2 and
				// then to 1. westCount stays 2, so no west candidate goes to an in-edge.
				int remaining = inEdges.Length - sides[0].Count;
				while (remaining > 0)
				{
					if (undirected.H)
					{
						if (westCount <= eastCount)
							eastCount--;
						else
							westCount--;
					}
					else
						sides[0].Add(undirected.u());
					remaining--;
				}
				// Undirected candidates not used by in-edges go to side 2.
				if (!undirected.H)
					sides[2].h(undirected);

				for (int side = 0; side < sides.Length; side++)
					Bh.A(sides[side], new SideComparer(this, side));

				// In-edges are assigned in order: the west candidates from index westCount on,
				// then all of side 0, then side 1 from its start. The in-edge count decides where
				// east stops.
				int inIndex = 0;
				for (int index = westCount; index < sides[3].Count; index++)
					AssignPort(graph, inEdges[inIndex++], (Ow)sides[3].O(index), false, constraints);
				BB northCandidates = sides[0].V();
				while (northCandidates.l)
					AssignPort(graph, inEdges[inIndex++], (Ow)northCandidates.u(), false, constraints);
				int eastIndex = 0;
				while (inIndex < inEdges.Length)
					AssignPort(graph, inEdges[inIndex++], (Ow)sides[1].O(eastIndex++), false, constraints);

				// Out-edges continue where the in-edges stopped: the rest of side 1, all of side
				// 2, then side 3 from its start until the out-edges run out.
				int outIndex = 0;
				for (int index = eastIndex; index < sides[1].Count; index++)
					AssignPort(graph, outEdges[outIndex++], (Ow)sides[1].O(index), true, constraints);
				BB southCandidates = sides[2].V();
				while (southCandidates.l)
					AssignPort(graph, outEdges[outIndex++], (Ow)southCandidates.u(), true, constraints);
				BB westCandidates = sides[3].V();
				while (westCandidates.l)
				{
					if (outIndex >= outEdges.Length)
						return;
					AssignPort(graph, outEdges[outIndex++], (Ow)westCandidates.u(), true, constraints);
				}
				return;
			}

			// Extra candidates on any edge, or a total that differs from E, leave the choice to S.
			// Otherwise each edge with candidates takes its first one.
			if (surplus > 0 || candidateCount != node.E)
			{
				S(node, inEdges, outEdges, graph, layoutData, constraints);
				return;
			}

			if (candidateCount > 0)
			{
				for (int index = 0; index < inEdges.Length; index++)
				{
					Lz edge = inEdges[index];
					BM candidates = (BM)layoutData.In(edge).t;
					if (candidates != null && candidates.Count > 0)
						AssignPort(graph, edge, (Ow)candidates.O(0), false, constraints);
				}
				for (int index = 0; index < outEdges.Length; index++)
				{
					Lz edge = outEdges[index];
					BM candidates = (BM)layoutData.In(edge).W;
					if (candidates != null && candidates.Count > 0)
						AssignPort(graph, edge, (Ow)candidates.O(0), true, constraints);
				}
			}
		}

		/// <summary>
		/// Greedy pairwise exchange. Two entries of assignment are swapped only when their opposite
		/// nodes differ and graph.j holds for both crossed pairs. The swap stays if p reports a
		/// lower cost; otherwise it is swapped back.
		/// </summary>
		private void ImproveBySwapping(NF node, zaldaNia.jalsaTro.Algorithms.Graph graph, NF[] nodes, NF[] otherNodes, Lz[] edges, Lz[] assignment, Lh firstMap, int[] values, Lh secondMap, Lh thirdMap, Lh fourthMap)
		{
			double cost = p(node, nodes, otherNodes, edges, assignment, firstMap, values, secondMap, thirdMap, fourthMap);
			for (int first = 0; first < nodes.Length; first++)
			{
				NF firstNode = nodes[first];
				NF firstOpposite = assignment[first].C(firstNode);
				for (int second = first; second < nodes.Length; second++)
				{
					NF secondNode = nodes[second];
					NF secondOpposite = assignment[second].C(secondNode);
					if (firstOpposite == secondOpposite || !graph.j(firstOpposite, secondNode) || !graph.j(secondOpposite, firstNode))
						continue;
					Lz swapped = assignment[first];
					assignment[first] = assignment[second];
					assignment[second] = swapped;
					double swappedCost = p(node, nodes, otherNodes, edges, assignment, firstMap, values, secondMap, thirdMap, fourthMap);
					if (swappedCost < cost)
					{
						cost = swappedCost;
						firstOpposite = secondOpposite;
					}
					else
					{
						assignment[second] = assignment[first];
						assignment[first] = swapped;
					}
				}
			}
		}

		/// <summary>
		/// Remaps a single direction flag from the TopToBottom frame to Q. Any value other than 1,
		/// 2, 4 or 8 returns 255, except under TopToBottom, where every value is returned
		/// unchanged.
		/// </summary>
		private int ToLayoutDirection(int direction)
		{
			wF orientation = Q;
			if (orientation == wF.TopToBottom)
				return direction;
			if (orientation == wF.BottomToTop)
			{
				if (direction == 1)
					return 2;
				if (direction == 2)
					return 1;
				if (direction == 8)
					return 8;
				if (direction == 4)
					return 4;
				return 255;
			}
			if (orientation == wF.LeftToRight)
			{
				if (direction == 1)
					return 8;
				if (direction == 2)
					return 4;
				if (direction == 8)
					return 2;
				if (direction == 4)
					return 1;
				return 255;
			}
			if (direction == 1)
				return 4;
			if (direction == 2)
				return 8;
			if (direction == 8)
				return 1;
			if (direction == 4)
				return 2;
			return 255;
		}

		private int GetOtherDirectionsMask(bool outgoing)
		{
			if (outgoing)
			{
				switch (Q)
				{
					case wF.LeftToRight:
						return 235;
					case wF.BottomToTop:
						return 238;
					case wF.RightToLeft:
						return 231;
					default:
						return 237;
				}
			}
			switch (Q)
			{
				case wF.LeftToRight:
					return 215;
				case wF.BottomToTop:
					return 221;
				case wF.RightToLeft:
					return 219;
				default:
					return 222;
			}
		}

		/// <summary>
		/// Random search over the arrays. It stops once cost is at or below targetCost, and
		/// otherwise runs for at most 20 rounds of 20 * graph.p steps. The temperature starts at
		/// graph.p and is multiplied by 0.85 after each round, so 10 becomes 8.5 and then 7.225.
		/// </summary>
		private void OptimizeByAnnealing(NF node, zaldaNia.jalsaTro.Algorithms.Graph graph, NF[] nodes, NF[] otherNodes, Lz[] edges, Lz[] assignment, Lh firstMap, int[] values, Lh secondMap, Lh thirdMap, Lh fourthMap, double targetCost, Lz[][] alternatives)
		{
			double cost = p(node, nodes, otherNodes, edges, assignment, firstMap, values, secondMap, thirdMap, fourthMap);
			double bestCost = cost;
			int[] bestValues = new int[values.Length];
			FN.Fw.X<System.Array, System.Array>(values, 0, bestValues, 0, values.Length, 951, 'ϑ');
			Lz[] bestAssignment = new Lz[assignment.Length];
			FN.Fw.X<System.Array, System.Array>(assignment, 0, bestAssignment, 0, assignment.Length, 402, 'Ǵ');
			int[] previousValues = new int[values.Length];
			Lz[] previousAssignment = new Lz[assignment.Length];
			// With deterministic set, the fixed seed 4242 makes repeated runs on the same input
			// give the same sequence.
			wc random = deterministic ? new wc(4242L) : new wc();
			double temperature = graph.p;
			for (int round = 0; round < 20 && cost > targetCost; round++)
			{
				bool changed = true;
				for (int steps = 20 * graph.p; steps > 0 && cost > targetCost; steps--)
				{
					double previousCost = cost;
					// A snapshot is taken only after a step that changed something. After an
					// unchanged step the previous arrays still equal the current ones.
					if (changed)
					{
						FN.Fw.X<System.Array, System.Array>(values, 0, previousValues, 0, values.Length, 698, '˜');
						FN.Fw.X<System.Array, System.Array>(assignment, 0, previousAssignment, 0, assignment.Length, 739, 'ʅ');
					}
					changed = w(nodes, assignment, alternatives, values, random);
					if (!changed)
						continue;
					cost = p(node, nodes, otherNodes, edges, assignment, firstMap, values, secondMap, thirdMap, fourthMap);
					double delta = cost - previousCost;
					// A worse state is undone when random.w() falls below the rejection value
					// computed from the cost increase and the current temperature. An undone step
					// also restores the previous cost.
					if (delta > 0d)
					{
						double rejection = 1d - UU.Y(-delta / temperature, 'ʟ', 730);
						if (random.w() < rejection)
						{
							FN.Fw.X<System.Array, System.Array>(previousValues, 0, values, 0, values.Length, 971, 'έ');
							FN.Fw.X<System.Array, System.Array>(previousAssignment, 0, assignment, 0, assignment.Length, 206, '¨');
							cost = previousCost;
						}
					}
					if (cost < bestCost)
					{
						bestCost = cost;
						FN.Fw.X<System.Array, System.Array>(values, 0, bestValues, 0, values.Length, 561, 'ɗ');
						FN.Fw.X<System.Array, System.Array>(assignment, 0, bestAssignment, 0, assignment.Length, 743, 'ʁ');
					}
				}
				temperature *= 0.85;
			}
			// The arrays always end holding the lowest-cost state seen during the search.
			if (cost > bestCost)
			{
				FN.Fw.X<System.Array, System.Array>(bestValues, 0, values, 0, values.Length, 377, 'ğ');
				System.Array.Copy(bestAssignment, 0, assignment, 0, assignment.Length);
			}
		}

		/// <summary>
		/// The assignment entry for each edge leads, through its e node, to a map value. That value
		/// is either an OM.bC, whose J is used, or the candidate itself.
		/// </summary>
		private void ApplyAssignment(NF node, Lz[] edges, Lz[] assignment, Lh candidateMap, BI graph, kQ constraints)
		{
			for (int index = 0; index < edges.Length; index++)
			{
				Lz edge = edges[index];
				Lz assigned = assignment[index];
				object value = candidateMap.N(assigned.e);
				Ow candidate;
				if (value is OM.bC)
					candidate = ((OM.bC)value).J;
				else
					candidate = (Ow)value;
				AssignPort(graph, edge, candidate, OL.wi.O<object, object>(edge.e, node, 625, 545), constraints);
			}
		}

		/// <summary>
		/// Nothing is written when h is unset and L equals either the mask for the opposite end or
		/// OD.k. When h is set, the candidate's B and A coordinates under Q and r also become the
		/// source or target point, depending on atSource.
		/// </summary>
		private void AssignPort(BI graph, Lz edge, Ow candidate, bool atSource, kQ constraints)
		{
			if (HasUnfixedDirection(candidate, GetOtherDirectionsMask(!atSource)))
				return;
			if (!candidate.h && candidate.L == OD.k)
				return;
			constraints.PQ(edge, atSource, CreatePortConstraint(candidate, atSource));
			if (!candidate.h)
				return;
			LO point = new LO(candidate.B(Q, r), candidate.A(Q, r));
			if (atSource)
				graph.f(edge, point);
			else
				graph.d(edge, point);
		}

		private MF CreatePortConstraint(Ow candidate, bool atSource)
		{
			int side = atSource ? GetSideIndex(1, 2, 1, 8, 4, 2, candidate) : GetSideIndex(1, 1, 2, 8, 4, 1, candidate);
			switch (side)
			{
				case 1:
					return MF.l(Mx.K, candidate.h);
				case 2:
					return MF.l(Mx.j, candidate.h);
				case 3:
					return MF.l(Mx.R, candidate.h);
				default:
					return MF.l(Mx.t, candidate.h);
			}
		}

		/// <summary>
		/// Same side choice as CreatePortConstraint. The difference is that it returns one of the
		/// shared static instances, so IsPredefinedConstraint will recognise the result.
		/// </summary>
		private MF GetPortConstraint(Ow candidate, bool atSource, bool strong)
		{
			int side = atSource ? GetSideIndex(1, 2, 1, 8, 4, 2, candidate) : GetSideIndex(1, 1, 2, 8, 4, 1, candidate);
			switch (side)
			{
				case 1:
					return strong ? strongEast : weakEast;
				case 2:
					return strong ? strongSouth : weakSouth;
				case 3:
					return strong ? strongWest : weakWest;
				default:
					return strong ? strongNorth : weakNorth;
			}
		}

		private static bool HasUnfixedDirection(Ow candidate, int direction)
		{
			return !candidate.h && (int)candidate.L == direction;
		}

		/// <summary>
		/// Maps l(Q) to a side index (1→0, 4→1, 2→2, 8→3) after replacing 16, 32, 64, 128 and 255
		/// with the matching arguments. It does the same for reference and returns the clockwise
		/// distance modulo 4. Example: with arguments (1, 2, 1, 4, 8, 2), direction 128 becomes 4,
		/// giving index 1, and the reference 1 gives 0, so the result is 1. A value found in no
		/// table gives 0.
		/// </summary>
		internal int GetSideIndex(int reference, int for16, int for32, int for128, int for64, int for255, Ow candidate)
		{
			int sideIndex = 0;
			int direction = (int)candidate.l(Q);
			switch (direction)
			{
				case 16:
					direction = for16;
					break;
				case 32:
					direction = for32;
					break;
				case 64:
					direction = for64;
					break;
				case 128:
					direction = for128;
					break;
				case 255:
					direction = for255;
					break;
			}
			switch (direction)
			{
				case 1:
					sideIndex = 0;
					break;
				case 4:
					sideIndex = 1;
					break;
				case 2:
					sideIndex = 2;
					break;
				case 8:
					sideIndex = 3;
					break;
			}

			int referenceIndex = 0;
			int referenceDirection = reference;
			switch (referenceDirection)
			{
				case 16:
					referenceDirection = for16;
					break;
				case 32:
					referenceDirection = for32;
					break;
				case 64:
					referenceDirection = for64;
					break;
				case 128:
					referenceDirection = for128;
					break;
				case 255:
					referenceDirection = for255;
					break;
			}
			switch (referenceDirection)
			{
				case 1:
					referenceIndex = 0;
					break;
				case 4:
					referenceIndex = 1;
					break;
				case 2:
					referenceIndex = 2;
					break;
				case 8:
					referenceIndex = 3;
					break;
			}

			if (sideIndex < referenceIndex)
				sideIndex += 4;
			return sideIndex - referenceIndex;
		}

		/// <summary>
		/// Hashable wrapper whose equality is reference identity of the wrapped candidate, after a
		/// matching check on both objects.
		/// </summary>
		internal sealed class CandidateKey
		{
			private readonly Ow candidate;

			private CandidateKey(Ow candidate)
			{
				this.candidate = candidate;
			}

			public override bool Equals(object obj)
			{
				if (this == obj)
					return true;
				if (obj == null)
					return false;
				if (vx.a<object>(this, '˥', '˦') != Fe.O<object>(obj, 50, 121))
					return false;
				return candidate == ((CandidateKey)obj).candidate;
			}

			public override int GetHashCode()
			{
				return rL.W<object>(candidate, 'ǉ', 415);
			}

			internal static CandidateKey Create(Ow candidate)
			{
				return new CandidateKey(candidate);
			}
		}

		/// <summary>
		/// Orders edges whose constraint at this node is one of the eight static instances before
		/// all others. Any other pair compares equal.
		/// </summary>
		private sealed class ConstraintComparer : IComparer
		{
			private readonly NF node;
			private readonly YP layoutData;

			internal ConstraintComparer(NF node, YP layoutData)
			{
				this.node = node;
				this.layoutData = layoutData;
			}

			public int Compare(object a, object b)
			{
				Lz first = (Lz)a;
				cB firstData = layoutData.In(first);
				MF firstConstraint = OL.wi.O<object, object>(first.e, node, 567, 615) ? firstData.B : firstData.R;
				bool firstPredefined = IsPredefinedConstraint(firstConstraint);
				Lz second = (Lz)b;
				cB secondData = layoutData.In(second);
				MF secondConstraint = OL.wi.O<object, object>(second.e, node, 243, 163) ? secondData.B : secondData.R;
				bool secondPredefined = IsPredefinedConstraint(secondConstraint);
				if (firstPredefined && !secondPredefined)
					return -1;
				if (!firstPredefined && secondPredefined)
					return 1;
				return 0;
			}
		}

		/// <summary>
		/// When both candidates have h set, they are ordered by coordinate: B ascending on side 0,
		/// A ascending on side 1, A descending on side 3, and B descending otherwise. A candidate
		/// with h set comes before one without it.
		/// </summary>
		internal class SideComparer : IComparer
		{
			private readonly PortCandidateOptimizer optimizer;
			private readonly int side;

			internal SideComparer(PortCandidateOptimizer optimizer, int side)
			{
				this.optimizer = optimizer;
				this.side = side;
			}

			public virtual int Compare(object a, object b)
			{
				return CompareCandidates((Ow)a, (Ow)b, side);
			}

			internal virtual int CompareCandidates(Ow first, Ow second, int side)
			{
				if (first == second)
					return 0;
				if (first.h && second.h)
				{
					wF orientation = optimizer.Q;
					we mirror = optimizer.r;
					switch (side)
					{
						case 0:
							return Lj.w(first.B(orientation, mirror), second.B(orientation, mirror));
						case 1:
							return Lj.w(first.A(orientation, mirror), second.A(orientation, mirror));
						case 3:
							return Lj.w(second.A(orientation, mirror), first.A(orientation, mirror));
						default:
							return Lj.w(second.B(orientation, mirror), first.B(orientation, mirror));
					}
				}
				if (first.h)
					return -1;
				if (second.h)
					return 1;
				return 0;
			}
		}

		/// <summary>
		/// Sorts flow nodes by the side index of their mapped candidate. Nodes on the same side are
		/// then ordered by SideComparer's rule for that side.
		/// </summary>
		internal sealed class NodeCandidateComparer : SideComparer
		{
			private readonly PortCandidateOptimizer owner;
			private readonly Lh candidateMap;

			internal NodeCandidateComparer(PortCandidateOptimizer owner, Lh candidateMap) : base(owner, 0)
			{
				this.owner = owner;
				this.candidateMap = candidateMap;
			}

			private Ow GetCandidate(NF node)
			{
				object value = candidateMap.N(node);
				if (value is OM.bC)
					return ((OM.bC)value).J;
				return (Ow)value;
			}

			public override int Compare(object a, object b)
			{
				Ow first = GetCandidate((NF)a);
				Ow second = GetCandidate((NF)b);
				if (first == second)
					return 0;
				int firstSide = owner.GetSideIndex(1, 2, 1, 4, 8, 2, first);
				int secondSide = owner.GetSideIndex(1, 2, 1, 4, 8, 2, second);
				if (firstSide == secondSide)
					return CompareCandidates(first, second, firstSide);
				return Lj.u(firstSide, secondSide);
			}
		}
	}
}
