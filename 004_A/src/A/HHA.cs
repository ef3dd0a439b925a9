/*
 * Expands each node of the graph taken from a VEA into grid nodes of a new graph, then maps grid
 * positions back onto the original graph. The constructor checks the grid distance and picks a QEA
 * by node model. T builds bhj and the RHA bhl over it, plus these per-node and per-edge data:
 * corner mappings in bhq, grid end nodes in bhr and D, copied and new LEA relations, faces, and
 * shift values in Z. R(KRR, JCR) must run after T, once positions exist for the grid nodes of bhj.
 * It derives extents, writes node boxes and edge end points into the JCR, and hands the maps from
 * T back to bhg. PHA gives four corner nodes per original node: BHA holds four grid nodes, EHA one
 * node repeated.
 */
namespace A
{
	internal class HHA
	{
		/// <summary>
		/// Static, so shared by every instance; holds debugMode as 1 or 0 and is stored on each
		/// side edge and its reverse through CreateSideEdges.
		/// </summary>
		private static int debugFlag;

		private static bool debugMode;

		/// <summary>
		/// Graph obtained from the VEA through O(); T expands its nodes and edges, and R(KRR, JCR)
		/// writes positions for them.
		/// </summary>
		protected zaldaNia.jalsaTro.Algorithms.Graph bhg;

		protected VEA bhh;

		/// <summary>
		/// Node model chosen by R(short); its G answers per node whether that node gets four corner
		/// grid nodes (BHA) or a single one (EHA).
		/// </summary>
		protected QEA bhi;

		/// <summary>
		/// Graph of grid nodes and edges built by T; positions for its nodes are the input of
		/// R(KRR, JCR).
		/// </summary>
		protected zaldaNia.jalsaTro.Algorithms.Graph bhj;

		/// <summary>
		/// Created by T only when debugMode is on; R(KRR, JCR) adds a 20 by 20 shape per grid node
		/// to it.
		/// </summary>
		protected WGR bhk;

		/// <summary>
		/// Wraps bhj; T stores flags, edge values, relations and faces on it, and CopyRelations
		/// also uses it as a VEA.
		/// </summary>
		protected RHA bhl;

		/// <summary>
		/// Faces of bhl reached from the stored side edge of each node for which bhi.G holds.
		/// </summary>
		protected FXR bhn;

		/// <summary>
		/// Grid distance, at least 1; multiplies grid coordinates in R(KRR, JCR) and sets the step
		/// for extensions in CreateCenteredRelations.
		/// </summary>
		protected int bho;

		private bool straighten;

		/// <summary>
		/// Maps each node of bhg to its PHA of corner grid nodes; filled by CreateNodeMappings and
		/// read by MapRelation, T, CreateEdgeNode, the relation builders and R(KRR, JCR).
		/// </summary>
		protected KRR bhq;

		/// <summary>
		/// Maps each edge of bhg to the grid node at its source end, filled in CreateEdgeNodes.
		/// </summary>
		protected NXR bhr;

		/// <summary>
		/// Maps each edge to the grid node at its target end, which is the bhr entry of its reverse
		/// edge bhh.G(edge).
		/// </summary>
		protected NXR D;

		/// <summary>
		/// Per-edge shift across the edge in units of 1/bhi.J() of a grid step; zero for all edges
		/// after T, then set by DistributeEdges and StraightenChains.
		/// </summary>
		protected NXR Z;

		/// <summary>
		/// Sum of grid lengths of edges in directions bdb and bdc, computed by R(KRR, JCR) and
		/// returned by K().
		/// </summary>
		protected int H;

		/// <summary>
		/// Copied from bhi.V(); when true node sizes come from their corner box, when false edge
		/// ends are moved to node borders instead.
		/// </summary>
		protected bool bhm;

		/// <summary>
		/// Width in grid units of the grid layout, -1 until R(KRR, JCR) has run; P is the matching
		/// height.
		/// </summary>
		protected int Q;

		protected int P;

		public HHA(VEA representation, short nodeModel, int gridDistance)
		{
			bhm = true;
			Q = -1;
			P = -1;
			bhg = representation.O();
			bhh = representation;
			bho = gridDistance;
			// Checked before R(short), since models 0 to 2 are built with bho.
			if (bho < 1)
			{
				throw new System.ArgumentException("Invalid grid distance !");
			}
			bhi = this.R(nodeModel);
			// R(short) returns null for any code outside 0 to 4.
			if (bhi == null)
			{
				throw new System.ArgumentException("Invalid node model !");
			}
			bhm = bhi.V();
		}

		/// <summary>
		/// Codes 0, 1 and 2 build models that receive the grid distance; codes 3 and 4 build models
		/// without it.
		/// </summary>
		protected virtual QEA R(short nodeModel)
		{
			switch (nodeModel)
			{
				case 0:
				{
					return new XNA(bho);
				}
				case 1:
				{
					return new MHA(bho);
				}
				case 2:
				{
					return new YEA(bho);
				}
				case 3:
				{
					return new BEA();
				}
				case 4:
				{
					return new NHA();
				}
			}
			return null;
		}

		/// <summary>
		/// Both fields are static, so this switches debug handling for all instances; T reads it to
		/// decide on creating bhk, and R(KRR, JCR) to fill it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public static void R(bool value)
		{
			debugFlag = ((!value) ? 0 : 1);
			debugMode = value;
		}

		/// <summary>
		/// Read by R(KRR, JCR) to decide whether StraightenChains runs.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool J()
		{
			return straighten;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void L(bool value)
		{
			straighten = value;
		}

		/// <summary>
		/// Null until T has created it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual RHA I()
		{
			return bhl;
		}

		/// <summary>
		/// Null until T has run.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual FXR V()
		{
			return bhn;
		}

		/// <summary>
		/// Must run before R(KRR, JCR): it builds bhj and bhl, the corner and edge-end maps, the
		/// relations and faces, and the shifts in Z.
		/// </summary>
		public virtual void T()
		{
			// The model receives the representation before any per-node query in this method or
			// its helpers.
			bhi.I(bhh);
			KRR sideEdgeMap = bhg.XL();
			// Captured before bhj exists; after the faces of bhl are built, the grid edge of this
			// edge selects the face passed to bhl.R.
			CAL outerFace = bhh.D();
			OXR outerEdge = outerFace.R().UR;
			// Every side edge and its reverse get this cost.
			double sideEdgeCost = 30.0;
			NXR edgeMap = bhg.RL();
			bhj = new zaldaNia.jalsaTro.Algorithms.Graph();
			if (debugMode)
			{
				bhk = new WGR();
			}
			bhl = new RHA(bhj);
			bhq = bhg.XL();
			// Order matters: CreateEdgeNodes reads bhq for single-node mappings, CopyRelations
			// reads it through MapRelation, and bhr and D must exist before CreateEdgeNodes fills
			// them.
			CreateNodeMappings();
			bhr = bhg.RL();
			D = bhg.RL();
			CreateEdgeNodes();
			CopyRelations(bhh, (VEA)bhl);
			// Indexed by edge.Z; a marked edge makes its grid edge marked through bhl.L.
			bool[] marked = bhh.XR();
			ZDL.U(this, 3, "-----> Create edges for nodes:");
			IRR nodes = bhg.CA();
			// For each node, its edges are walked cyclically from R(node), side by side, chaining
			// the boundary: corner of the side, then the source grid node of each edge on that
			// side, then the next corner.
			while (nodes.Q)
			{
				PXR edgeCursor = null;
				VAR node = nodes.IR;
				VAR[] corners = new VAR[4];
				HHA.PHA mapping = (HHA.PHA)bhq.O(node);
				// Corner order 0 to 3 is W, V, I, M; for an EHA all four are the same grid node.
				corners[0] = mapping.W();
				corners[1] = mapping.V();
				corners[2] = mapping.I();
				corners[3] = mapping.M();
				OXR firstEdge = this.R(node);
				if (firstEdge != null)
				{
					edgeCursor = node.QR(firstEdge);
				}
				OXR edge = firstEdge;
				for (int side = 0; side < 4; side++)
				{
					// An edge on another side ends the current side without being consumed, so it
					// is the first edge tried for the next side.
					bool more = firstEdge != null;
					VAR previous = corners[side];
					while (more)
					{
						if (bhh.K(edge) != side)
						{
							more = false;
							continue;
						}
						VAR sourceNode = (VAR)bhr.O(edge);
						VAR targetNode = (VAR)D.O(edge);
						// For a node with one grid node both ends match and CreateSideEdges
						// returns null, so no boundary edge appears; the returned reverse is
						// stored per node so T can look up a face later.
						OXR sideEdge = CreateSideEdges(node, previous, sourceNode, side, sideEdgeCost, debugFlag);
						sideEdgeMap.D(node, sideEdge);
						previous = (VAR)bhr.O(edge);
						// The grid edge standing for the original edge, running between the grid
						// nodes at its two ends.
						OXR newEdge = bhj.GR(sourceNode, targetNode);
						if (marked[edge.Z])
						{
							bhl.L(newEdge);
						}
						bhl.R(newEdge, bhh.S(edge));
						bhl.R(newEdge, 1.0);
						// Example: with bhh.Q(edge) true, bhh.I(edge) of 0 gives 1 and of 3 gives
						// 3; without it the value is 1.
						if (bhh.Q(edge))
						{
							bhl.R(newEdge, System.Math.Max(bhh.I(edge), 1));
						}
						else
						{
							bhl.R(newEdge, 1);
						}
						bhl.W(newEdge, bhh.LR(edge));
						bhl.U(newEdge, bhh.H(edge));
						edgeMap.D(edge, newEdge);
						// WR advances cyclically, so reaching firstEdge again means every edge of
						// the node was used.
						edgeCursor.WR();
						edge = edgeCursor.UR;
						if (edge == firstEdge)
						{
							more = false;
						}
					}
					// Side 3 closes the boundary back to corner 0; for a node without edges this
					// closing edge is the one stored in sideEdgeMap.
					if (side == 3)
					{
						OXR closingEdge = CreateSideEdges(node, previous, corners[0], 3, sideEdgeCost, debugFlag);
						if (firstEdge == null)
						{
							sideEdgeMap.D(node, closingEdge);
						}
					}
					else
					{
						CreateSideEdges(node, previous, corners[side + 1], side, sideEdgeCost, debugFlag);
					}
				}
				nodes.P();
			}
			PXR edges = bhg.GA();
			// Each pair of opposite edges is handled once, from the direction whose target index
			// is lower, to link the two grid edges to each other in bhl.
			while (edges.Q)
			{
				OXR current = edges.UR;
				if (current.P.Z < current.Q.Z)
				{
					OXR reverse = bhh.G(current);
					bhl.R((OXR)edgeMap.O(current), (OXR)edgeMap.O(reverse));
				}
				edges.P();
			}
			ZDL.U(this, 3, "Create Faces:");
			// Must follow the pairing above and precede UpdateEdgeAngles, which walks the faces
			// returned by bhl.F().
			bhl.M();
			UpdateEdgeAngles();
			OXR mappedOuterEdge = (OXR)edgeMap.O(outerEdge);
			bhl.R(bhl.Z(mappedOuterEdge));
			bhn = new FXR();
			IRR expandedNodes = bhg.CA();
			// Only nodes with bhi.G have a non-null side edge stored, and only their faces go into
			// bhn.
			while (expandedNodes.Q)
			{
				VAR node = expandedNodes.IR;
				if (bhi.G(node))
				{
					OXR sideEdge = (OXR)sideEdgeMap.O(node);
					CAL face = bhl.Z(sideEdge);
					bhn.K(face);
				}
				expandedNodes.P();
			}
			AddNodeSizeRelations();
			PXR gridEdges = bhj.GA();
			while (gridEdges.Q)
			{
				OXR gridEdge = gridEdges.UR;
				// A grid edge whose ends both satisfy bhl.I and which does not satisfy bhl.Q gets
				// 0 instead of the value set when it was created.
				if (bhl.I(gridEdge.Q) && bhl.I(gridEdge.P) && !bhl.Q(gridEdge))
				{
					bhl.R(gridEdge, 0);
				}
				gridEdges.P();
			}
			ZDL.U(this, 3, "-----> Center Edges:");
			// Every original edge starts with shift 0, so R(KRR, JCR) finds a value for edges that
			// F never shifts.
			Z = bhg.RL();
			PXR shiftEdges = bhg.GA();
			while (shiftEdges.Q)
			{
				Z.Q(shiftEdges.UR, 0.0);
				shiftEdges.P();
			}
			// bhi.O() picks centered placement of edges along node sides or plain chaining.
			F();
			// The two local maps go back to bhg here and are not used after T.
			bhg.LL(edgeMap);
			bhg.AL(sideEdgeMap);
		}

		/// <summary>
		/// Copies each LEA of the source into the target with its end nodes replaced by corner grid
		/// nodes; bhq must be filled first.
		/// </summary>
		private void CopyRelations(VEA source, VEA target)
		{
			ZY relations = source.J();
			while (relations.Q)
			{
				LEA relation = (LEA)relations.AR;
				target.R(MapRelation(relation));
				relations.P();
			}
		}

		/// <summary>
		/// Picks which corner of each end's PHA a relation attaches to by its direction, keeping U,
		/// R and the direction; for an EHA every choice yields the same grid node. Directions other
		/// than bdc, bda and bdb go from W of the source to V of the target.
		/// </summary>
		private LEA MapRelation(LEA relation)
		{
			VAR source = relation.W();
			VAR target = relation.L();
			HHA.PHA sourceMapping = (HHA.PHA)bhq.O(source);
			HHA.PHA targetMapping = (HHA.PHA)bhq.O(target);
			AEA direction = relation.S();
			LEA result;
			if (direction == AEA.bdc)
			{
				result = new LEA(sourceMapping.M(), targetMapping.W(), relation.U(), relation.R(), direction);
			}
			else if (direction == AEA.bda)
			{
				result = new LEA(sourceMapping.W(), targetMapping.M(), relation.U(), relation.R(), direction);
			}
			else if (direction == AEA.bdb)
			{
				result = new LEA(sourceMapping.V(), targetMapping.W(), relation.U(), relation.R(), direction);
			}
			else
			{
				result = new LEA(sourceMapping.W(), targetMapping.V(), relation.U(), relation.R(), direction);
			}
			return result;
		}

		protected virtual void F()
		{
			if (bhi.O())
			{
				CreateCenteredRelations();
			}
			else
			{
				CreateUncenteredRelations();
			}
		}

		/// <summary>
		/// Expanded nodes get four new grid nodes flagged by bhl.L, created in the order W, V, I,
		/// M; any other node gets one grid node whose flags follow bhh.W, bhh.I and bhh.T, with W
		/// and T both leading to bhl.J.
		/// </summary>
		private void CreateNodeMappings()
		{
			IRR nodes = bhg.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				if (bhi.G(node))
				{
					HHA.BHA corners = new HHA.BHA();
					VAR first = bhj.KR();
					bhl.L(first);
					corners.R(first);
					VAR fourth = bhj.KR();
					bhl.L(fourth);
					corners.U(fourth);
					VAR third = bhj.KR();
					bhl.L(third);
					corners.L(third);
					VAR second = bhj.KR();
					bhl.L(second);
					corners.S(second);
					bhq.D(node, corners);
				}
				else
				{
					VAR gridNode = bhj.KR();
					if (bhh.W(node))
					{
						bhl.J(gridNode);
					}
					if (bhh.I(node))
					{
						bhl.XR(gridNode);
					}
					if (bhh.T(node))
					{
						bhl.J(gridNode);
					}
					bhq.D(node, new HHA.EHA(gridNode));
				}
				nodes.P();
			}
		}

		/// <summary>
		/// Returns the edge the per-node walks start from: null for a node without edges; if edges
		/// lie on several sides, the edge opening the run on the lowest side; if all lie on one
		/// side, the first edge with bhh.V equal to 4.
		/// </summary>
		protected virtual OXR R(VAR node)
		{
			if (node.TR == 0)
			{
				return null;
			}
			short[] usedSides = new short[4];
			int minSide = 4;
			OXR edge = null;
			PXR cursor = node.QR();
			while (cursor.Q)
			{
				edge = cursor.UR;
				int side = bhh.K(edge);
				// Side values must be 0 to 3 to index usedSides.
				usedSides[side] = 1;
				if (side < minSide)
				{
					minSide = side;
				}
				cursor.P();
			}
			// Example: sides 1, 1, 0, 0, 2 in cursor order give minSide 0; the first loop passes
			// the first edge and the second stops at the third edge, the first side-0 edge after a
			// side-1 edge.
			if (usedSides[0] + usedSides[1] + usedSides[2] + usedSides[3] != 1)
			{
				PXR cyclic = node.QR();
				bool searching = true;
				while (searching)
				{
					edge = cyclic.UR;
					if (bhh.K(edge) != minSide)
					{
						searching = false;
					}
					cyclic.WR();
				}
				searching = true;
				while (searching)
				{
					edge = cyclic.UR;
					if (bhh.K(edge) == minSide)
					{
						searching = false;
					}
					cyclic.WR();
				}
				return edge;
			}
			// With a single side the loop relies on an edge with bhh.V equal to 4, as it has no
			// other exit.
			bool search = true;
			PXR edgeCursor = node.QR();
			while (search)
			{
				edge = edgeCursor.UR;
				if (bhh.V(edge) == 4)
				{
					search = false;
				}
				edgeCursor.WR();
			}
			return edge;
		}

		/// <summary>
		/// Adds the grid edge from to, and its reverse, both tagged with the direction text of the
		/// side, the cost and the flag, and links them in bhl. Returns the reverse, or null when
		/// from and to are the same node.
		/// </summary>
		private OXR CreateSideEdges(VAR node, VAR from, VAR to, int side, double cost, int flag)
		{
			if (from.Equals(to))
			{
				return null;
			}
			AEA forward = AEA.R(side).S();
			AEA backward = AEA.R(side).V();
			OXR edge = bhj.GR(from, to);
			bhl.R(edge, forward.ToString());
			bhl.R(edge, cost);
			bhl.R(edge, flag);
			PXR cursor = to.QR();
			OXR reverse;
			// When to already has edges, the reverse is created by the overload that also takes
			// the edge after its first one and RRR.R and RRR.L; otherwise plainly.
			if (cursor.Q)
			{
				cursor.P();
				OXR neighbor = cursor.UR;
				reverse = bhj.GR(to, neighbor, from, null, RRR.R, RRR.L);
			}
			else
			{
				reverse = bhj.GR(to, from);
			}
			bhl.R(reverse, backward.ToString());
			bhl.R(reverse, cost);
			bhl.R(reverse, flag);
			bhl.R(edge, reverse);
			return reverse;
		}

		/// <summary>
		/// Gives every edge its source grid node in bhr by walking each node's edges from R(node)
		/// with bhh.K().O, sideCounts[side] edges per side, then fills D from the reverse edges.
		/// </summary>
		private void CreateEdgeNodes()
		{
			IRR nodes = bhg.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				int[] sideCounts = bhh.RR(node);
				OXR edge = this.R(node);
				for (int side = 0; side < 4; side++)
				{
					int index = 0;
					while (index < sideCounts[side])
					{
						VAR edgeNode = CreateEdgeNode(edge);
						bhr.D(edge, edgeNode);
						edge = bhh.K().O(edge);
						index++;
					}
				}
				nodes.P();
			}
			PXR edges = bhg.GA();
			while (edges.Q)
			{
				OXR edge = edges.UR;
				OXR reverse = bhh.G(edge);
				// Both directions are written for each enumerated edge, so each pair is written
				// twice with the same values.
				D.D(edge, bhr.O(reverse));
				D.D(reverse, bhr.O(edge));
				edges.P();
			}
		}

		/// <summary>
		/// An edge leaving an expanded node gets its own new grid node flagged by bhl.G; edges of
		/// any other node share that node's single grid node.
		/// </summary>
		private VAR CreateEdgeNode(OXR edge)
		{
			VAR result;
			if (bhi.G(edge.Q))
			{
				VAR gridNode = bhj.KR();
				bhl.G(gridNode);
				result = gridNode;
			}
			else
			{
				result = ((HHA.PHA)bhq.O(edge.Q)).W();
			}
			return result;
		}

		/// <summary>
		/// For each expanded node adds two relations between corners W and I: bhi.D with bdb and
		/// bhi.Z with bdc, weighted 0 where bhi.F holds and 1 otherwise.
		/// </summary>
		private void AddNodeSizeRelations()
		{
			IRR nodes = bhg.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				if (bhi.G(node))
				{
					HHA.PHA mapping = (HHA.PHA)bhq.O(node);
					VAR first = mapping.W();
					VAR third = mapping.I();
					int weight = bhi.F(node) ? 0 : 1;
					LEA heightRelation = new LEA(first, third, bhi.D(node), weight, AEA.bdb);
					bhl.R(heightRelation);
					LEA widthRelation = new LEA(first, third, bhi.Z(node), weight, AEA.bdc);
					bhl.R(widthRelation);
				}
				nodes.P();
			}
		}

		/// <summary>
		/// Walks every face of bhl from its second edge until it returns there, so each edge is
		/// handled once with the edge before it already known.
		/// </summary>
		private void UpdateEdgeAngles()
		{
			GAL faces = bhl.F();
			while (faces.Q)
			{
				CAL face = faces.JR();
				PXR cursor = face.R();
				OXR previous = cursor.UR;
				cursor.P();
				OXR start = cursor.UR;
				do
				{
					OXR edge = cursor.UR;
					int previousAngle = bhl.AR(previous).U().L();
					int angle = bhl.K(edge);
					// The value is the edge's K minus the L of the previous edge's direction,
					// normalized by AEA.R; for example 2 and 1 give AEA.R(1).L().
					bhl.L(edge, AEA.R(angle - previousAngle).L());
					previous = edge;
					cursor.WR();
				}
				while (cursor.UR != start);
				faces.P();
			}
		}

		/// <summary>
		/// For every side of every expanded node that has edges, orders them as first half, middle,
		/// second half and ties the source grid nodes of consecutive edges by an LEA of length 1
		/// and weight 1, typed '&gt;' when the direction satisfies I() and '_' otherwise.
		/// </summary>
		private void CreateUncenteredRelations()
		{
			ZDL.U(this, 1, "Do not center edges !");
			IRR nodes = bhg.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				if (bhi.G(node))
				{
					int[][] sideCounts = bhh.S(node);
					for (int i = 0; i < 4; i++)
					{
						AEA direction = AEA.R(i);
						int[] counts = sideCounts[i];
						int count = counts[0] + counts[1] + counts[2];
						if (count != 0)
						{
							YXR firstHalf = new YXR();
							YXR secondHalf = new YXR();
							OXR middleEdge = this.R(node, direction, firstHalf, secondHalf, counts);
							YXR ordered = new YXR();
							ordered.G((ZY)firstHalf.ZA());
							ordered.K(middleEdge);
							ordered.G((ZY)secondHalf.ZA());
							char relationType = direction.I() ? '>' : '_';
							OXR current = null;
							PXR cursor = ordered.ZA();
							while (cursor.Q)
							{
								OXR previous = current;
								current = cursor.UR;
								if (previous != null)
								{
									VAR previousNode = (VAR)bhr.O(previous);
									VAR currentNode = (VAR)bhr.O(current);
									LEA relation = new LEA(previousNode, currentNode, 1, 1, AEA.R(relationType));
									bhl.R(relation);
								}
								cursor.P();
							}
						}
					}
				}
				nodes.P();
			}
		}

		/// <summary>
		/// For each side of each expanded node that has edges, places the middle edge at set
		/// distances from the corners and spreads both halves over the free grid slots beside it.
		/// </summary>
		private void CreateCenteredRelations()
		{
			BXR edgeLayoutData = bhh.O().IR(SYA.I);
			BXR nodeExtensionData = bhh.O().IR(ZHA.bgs);
			// Edge layout hints are used only with model XNA and only when that data is present.
			bool useLayoutData = bhi is XNA && edgeLayoutData != null;
			IRR nodes = bhg.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				if (bhi.G(node))
				{
					HHA.PHA mapping = (HHA.PHA)bhq.O(node);
					int[][] sideCounts = bhh.S(node);
					for (int side = 0; side < 4; side++)
					{
						AEA direction = AEA.R(side);
						int[] counts = sideCounts[side];
						int count = counts[0] + counts[1] + counts[2];
						if (count != 0)
						{
							YXR firstHalf = new YXR();
							YXR secondHalf = new YXR();
							OXR middleEdge = this.R(node, direction, firstHalf, secondHalf, counts);
							secondHalf.NR();
							int length = 0;
							int capacity = 0;
							if (direction.I())
							{
								capacity = bhi.Q(node);
								length = bhi.D(node);
							}
							if (direction.R())
							{
								capacity = bhi.P(node);
								length = bhi.Z(node);
							}
							int gridFactor = DOL.R(bhi.J());
							// Grid steps the side's capacity needs; example: capacity 5 and
							// gridFactor 2 give 3.
							int gridCount = DOL.R(System.Math.Ceiling((double)capacity / (double)gridFactor));
							int before = capacity;
							int after = capacity;
							int beforeGrid = gridCount;
							int afterGrid = gridCount;
							// For nodes with bhh.W, extension data adds floor(extension / step)
							// before and after, step being bho / gridFactor; values 7 and 2 with
							// bho 10 and gridFactor 2 add 1 and 0.
							if (nodeExtensionData != null && bhh.W(node))
							{
								ZHA.DHA extension = (ZHA.DHA)nodeExtensionData.O(node);
								if (extension != null)
								{
									double step = (double)bho / (double)gridFactor;
									if (direction.I())
									{
										before += DOL.R(System.Math.Floor(extension.S() / step));
										after += DOL.R(System.Math.Floor(extension.L() / step));
									}
									else if (direction.R())
									{
										before += DOL.R(System.Math.Floor(extension.R() / step));
										after += DOL.R(System.Math.Floor(extension.V() / step));
									}
								}
								beforeGrid = DOL.R(System.Math.Ceiling((double)before / (double)gridFactor));
								afterGrid = DOL.R(System.Math.Ceiling((double)after / (double)gridFactor));
							}
							// Free slots on each side of the occupied middle; example: length 10,
							// beforeGrid 3 and afterGrid 3 give 2, and a negative result becomes
							// 0.
							int offset = System.Math.Max(0, DOL.R(System.Math.Floor((length - beforeGrid - afterGrid) * 0.5)));
							DistributeEdges(firstHalf, mapping, length, offset, gridFactor, after + before, beforeGrid, true);
							if (middleEdge != null)
							{
								if (useLayoutData && edgeLayoutData.O(node) != null)
								{
									CDR layoutData = (CDR)edgeLayoutData.O(node);
									OQR hint = layoutData.O;
									// The hint direction is reversed through U() when
									// bhh.O(middleEdge) holds.
									AEA hintDirection = bhh.O(middleEdge) ? direction.U() : direction;
									bool towardsStart = hintDirection == AEA.bda || hintDirection == AEA.bdb;
									int startLength = offset + gridCount;
									int endLength = offset + gridCount;
									// With IR false one length is doubled and the other set to 0,
									// depending on MR and whether the hint direction is bda or
									// bdb; offset 2 and gridCount 3 give 10 and 0 or 0 and 10.
									// With IR true both stay at offset + gridCount.
									if (hint.MR && !hint.IR)
									{
										startLength = towardsStart ? 2 * startLength : 0;
										endLength = towardsStart ? 0 : 2 * endLength;
									}
									else if (!hint.MR && !hint.IR)
									{
										startLength = towardsStart ? 0 : 2 * startLength;
										endLength = towardsStart ? 2 * endLength : 0;
									}
									AddEdgeRelations(middleEdge, mapping, startLength, endLength);
								}
								else
								{
									// Without a hint the middle edge sits offset + beforeGrid from
									// the start corner and offset + afterGrid from the end corner.
									AddEdgeRelations(middleEdge, mapping, offset + beforeGrid, offset + afterGrid);
								}
							}
							DistributeEdges(secondHalf, mapping, length, offset, gridFactor, after + before, beforeGrid, false);
						}
					}
				}
				nodes.P();
			}
		}

		/// <summary>
		/// Splits one half into slots + 1 groups, adds start and end relations per edge through
		/// AddEdgeRelations and stores each edge's shift within its group in Z for the edge and its
		/// reverse; forward gives sign 1, backward -1.
		/// </summary>
		private void DistributeEdges(YXR edges, HHA.PHA mapping, int length, int slots, int gridFactor, int extension, int startOffset, bool forward)
		{
			int count = edges.Count;
			if (count == 0)
			{
				return;
			}
			int sign = forward ? 1 : -1;
			int[] groupSizes = new int[slots + 1];
			double spacing;
			// With no free slots every edge goes into one group; spacing divides length *
			// gridFactor minus the extension by twice the edge count, or is 0 when length is 0.
			if (slots <= 0)
			{
				groupSizes[0] = count;
				if (length != 0)
				{
					spacing = (length * gridFactor - extension) / (count * 2.0);
				}
				else
				{
					spacing = 0.0;
				}
			}
			else
			{
				// Example: 5 edges and 2 slots give perSlot 3 and surplus 1; groups 2, 3, 1 become
				// 1, 3, 1 once the surplus comes off the first group, adding up to 5.
				int perSlot = DOL.R(System.Math.Ceiling((double)count / (double)slots));
				int surplus = perSlot * slots - count;
				groupSizes[0] = DOL.R(System.Math.Ceiling(perSlot * 0.5));
				groupSizes[slots] = DOL.R(System.Math.Floor(perSlot * 0.5));
				for (int i = 1; i < slots; i++)
				{
					groupSizes[i] = perSlot;
				}
				for (int i = 0; i < surplus; i++)
				{
					groupSizes[i]--;
				}
				// Edges in one group are spaced gridFactor / perSlot apart.
				spacing = (double)gridFactor / (double)perSlot;
			}
			PXR cursor = edges.ZA();
			int end = startOffset + slots;
			for (int group = 0; group < groupSizes.Length; group++)
			{
				double shift = 0.0;
				if (group > 0)
				{
					// Inner groups start at minus half their span, so size 3 with spacing 0.5
					// gives -0.5, 0 and 0.5; the last group starts at -size * spacing, which also
					// holds for the single group when slots is 0.
					shift = -DOL.R(System.Math.Ceiling((groupSizes[group] - 1) / 2.0)) * spacing;
				}
				if (group == groupSizes.Length - 1)
				{
					shift = -groupSizes[group] * spacing;
				}
				for (int k = 0; k < groupSizes[group]; k++)
				{
					OXR edge = cursor.UR;
					// Forward, group g sits startOffset + g from the start; backward it sits
					// startOffset + 2 * slots - g, and the rest of length goes to the end
					// relation.
					int beforeLength = end - sign * (slots - group);
					AddEdgeRelations(edge, mapping, beforeLength, length - beforeLength);
					cursor.P();
					Z.Q(edge, sign * shift);
					Z.Q(bhh.G(edge), sign * shift);
					shift += spacing;
				}
			}
		}

		/// <summary>
		/// Ties the edge's source grid node between two corners by the edge's direction: bdd uses W
		/// and M, bdb V and I, both with bdc; bda uses W and V, bdc M and I, both with bdb.
		/// startLength lies before the edge node, endLength after it.
		/// </summary>
		private void AddEdgeRelations(OXR edge, HHA.PHA mapping, int startLength, int endLength)
		{
			LEA startRelation = null;
			LEA endRelation = null;
			VAR edgeNode = (VAR)bhr.O(edge);
			AEA direction = bhh.AR(edge);
			if (direction.L(AEA.bdd))
			{
				startRelation = new LEA(mapping.W(), edgeNode, startLength, 1, AEA.bdc);
				endRelation = new LEA(edgeNode, mapping.M(), endLength, 1, AEA.bdc);
			}
			if (direction.L(AEA.bdb))
			{
				startRelation = new LEA(mapping.V(), edgeNode, startLength, 1, AEA.bdc);
				endRelation = new LEA(edgeNode, mapping.I(), endLength, 1, AEA.bdc);
			}
			if (direction.L(AEA.bda))
			{
				startRelation = new LEA(mapping.W(), edgeNode, startLength, 1, AEA.bdb);
				endRelation = new LEA(edgeNode, mapping.V(), endLength, 1, AEA.bdb);
			}
			if (direction.L(AEA.bdc))
			{
				startRelation = new LEA(mapping.M(), edgeNode, startLength, 1, AEA.bdb);
				endRelation = new LEA(edgeNode, mapping.I(), endLength, 1, AEA.bdb);
			}
			bhl.R(startRelation);
			bhl.R(endRelation);
		}

		/// <summary>
		/// Walks cyclically from R(node) collecting edges in the given direction until counts[0] +
		/// counts[1] + counts[2] are found: the first counts[2] go low, the next is the middle if
		/// counts[1] is 1, the rest go high. For bdd and bdc both lists pass through NR and are
		/// swapped. Without a set middle one edge is removed from the larger half, secondHalf on a
		/// tie; a total of 0 returns null.
		/// </summary>
		protected virtual OXR R(VAR node, AEA direction, YXR firstHalf, YXR secondHalf, int[] counts)
		{
			firstHalf.Clear();
			secondHalf.Clear();
			OXR middleEdge = null;
			PXR cursor = node.QR(this.R(node));
			int found = 0;
			int total = counts[0] + counts[1] + counts[2];
			if (total == 0)
			{
				return null;
			}
			YXR lower = new YXR();
			YXR upper = new YXR();
			// Relies on enough matching edges around the node, as the loop has no other exit.
			while (found < total)
			{
				OXR edge = cursor.UR;
				if (bhh.AR(edge).L(direction))
				{
					if (found < counts[2])
					{
						lower.K(edge);
					}
					else if (found == counts[2] && counts[1] == 1)
					{
						middleEdge = edge;
					}
					else
					{
						upper.K(edge);
					}
					found++;
				}
				cursor.WR();
			}
			if (direction.L(AEA.bdd) || direction.L(AEA.bdc))
			{
				lower.NR();
				upper.NR();
				firstHalf.G((ZY)upper.ZA());
				secondHalf.G((ZY)lower.ZA());
			}
			else
			{
				firstHalf.G((ZY)lower.ZA());
				secondHalf.G((ZY)upper.ZA());
			}
			if (middleEdge == null)
			{
				if (firstHalf.Count > secondHalf.Count)
				{
					middleEdge = firstHalf.YA();
					firstHalf.DR(firstHalf.MR);
				}
				else
				{
					middleEdge = secondHalf.QA();
					secondHalf.DR(secondHalf.WR);
				}
			}
			return middleEdge;
		}

		/// <summary>
		/// Takes grid positions for the nodes of bhj, sets Q, P and H, and writes node boxes and
		/// edge end points into layout, scaled by bho.
		/// </summary>
		public virtual void R(KRR positions, JCR layout)
		{
			ZDL.U(this, "Grid: " + bho);
			double scaleX = (double)bho;
			double scaleY = (double)bho;
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			IRR gridNodes = bhj.CA();
			while (gridNodes.Q)
			{
				VAR gridNode = gridNodes.IR;
				IP point = (IP)positions.O(gridNode);
				minX = System.Math.Min(minX, DOL.R(point.U));
				maxX = System.Math.Max(maxX, DOL.R(point.U));
				minY = System.Math.Min(minY, DOL.R(point.W));
				maxY = System.Math.Max(maxY, DOL.R(point.W));
				gridNodes.P();
			}
			// Extent of all grid node positions in grid units, each coordinate converted by DOL.R.
			Q = maxX - minX;
			P = maxY - minY;
			H = 0;
			PXR edges = bhg.GA();
			while (edges.Q)
			{
				OXR edge = edges.UR;
				IP start = (IP)positions.O(bhr.O(edge));
				IP end = (IP)positions.O(D.O(edge));
				// Only edges in directions bdb and bdc count, each by its grid coordinate
				// difference from source end to target end; the running sum is truncated to int
				// after each edge.
				if (bhh.AR(edge).L(AEA.bdb))
				{
					H = (int)(H + (end.U - start.U));
				}
				if (bhh.AR(edge).L(AEA.bdc))
				{
					H = (int)(H + (end.W - start.W));
				}
				edges.P();
			}
			if (debugMode)
			{
				KRR labels = bhj.XL();
				IRR debugNodes = bhj.CA();
				while (debugNodes.Q)
				{
					VAR debugNode = debugNodes.IR;
					IP gridPoint = (IP)positions.O(debugNode);
					IP point = new IP(gridPoint.U * scaleX, gridPoint.W * scaleY);
					TGR shape = new TGR();
					shape.T(20.0, 20.0);
					shape.O(point.U, point.W);
					bhk.OU(debugNode, shape);
					labels.D(debugNode, string.Empty + debugNode.Z);
					debugNodes.P();
				}
				bhj.AL(labels);
			}
			ZDL.U(this, 3, "Merging nodes:");
			IRR nodes = bhg.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				HHA.PHA mapping = (HHA.PHA)bhq.O(node);
				IP topLeft = (IP)positions.O(mapping.W());
				IP bottomRight = (IP)positions.O(mapping.I());
				double width = (bottomRight.U - topLeft.U) * scaleX;
				double height = (bottomRight.W - topLeft.W) * scaleY;
				// Nodes without bhh.W get size 0 before the optional resize below.
				if (!bhh.W(node))
				{
					layout.WS(node, 0.0, 0.0);
				}
				if (bhm)
				{
					layout.WS(node, new WP(width + scaleX / 2.0, height + scaleY / 2.0));
				}
				WP size = layout.LS(node);
				double nodeWidth = size.YR;
				double nodeHeight = size.PR;
				double x = topLeft.U * scaleX + (width - nodeWidth) / 2.0;
				double y = topLeft.W * scaleY + (height - nodeHeight) / 2.0;
				layout.MS(node, new IP(x, y));
				nodes.P();
			}
			// Runs after node positions are set, since HasAlignedEnds compares them.
			if (straighten)
			{
				StraightenChains(layout);
			}
			PXR layoutEdges = bhg.GA();
			while (layoutEdges.Q)
			{
				OXR edge = layoutEdges.UR;
				VAR source = edge.Q;
				VAR target = edge.P;
				double shiftX = 0.0;
				double shiftY = 0.0;
				// The Z shift goes across the edge: to x when the direction satisfies I(), else to
				// y; Z -0.5, bho 10 and bhi.J() 2 give -2.5.
				if (bhh.AR(edge).I())
				{
					shiftX = Z.G(edge) * bho / bhi.J();
				}
				else
				{
					shiftY = Z.G(edge) * bho / bhi.J();
				}
				IP sourceGrid = (IP)positions.O(bhr.O(edge));
				IP sourcePoint = new IP(sourceGrid.U * scaleX + shiftX, sourceGrid.W * scaleY + shiftY);
				IP targetGrid = (IP)positions.O(D.O(edge));
				IP targetPoint = new IP(targetGrid.U * scaleX + shiftX, targetGrid.W * scaleY + shiftY);
				// Without bhm, the coordinate along the edge is replaced by the node border, from
				// HL and RS for bdd and bdb, or NL and AS for bda and bdc.
				if (!bhm)
				{
					if (bhh.AR(edge).L(AEA.bdd))
					{
						sourcePoint = new IP(layout.HL(source), sourcePoint.W);
						targetPoint = new IP(layout.HL(target) + layout.RS(target), targetPoint.W);
					}
					if (bhh.AR(edge).L(AEA.bdb))
					{
						sourcePoint = new IP(layout.HL(source) + layout.RS(source), sourcePoint.W);
						targetPoint = new IP(layout.HL(target), targetPoint.W);
					}
					if (bhh.AR(edge).L(AEA.bda))
					{
						sourcePoint = new IP(sourcePoint.U, layout.NL(source));
						targetPoint = new IP(targetPoint.U, layout.NL(target) + layout.AS(target));
					}
					if (bhh.AR(edge).L(AEA.bdc))
					{
						sourcePoint = new IP(sourcePoint.U, layout.NL(source) + layout.AS(source));
						targetPoint = new IP(targetPoint.U, layout.NL(target));
					}
				}
				// End nodes with bhh.W get the point as the edge's end; other end nodes get it
				// through US.
				if (bhh.W(source))
				{
					layout.BS(edge, sourcePoint);
				}
				else
				{
					layout.US(source, sourcePoint);
				}
				if (bhh.W(target))
				{
					layout.ES(edge, targetPoint);
				}
				else
				{
					layout.US(target, targetPoint);
				}
				layoutEdges.P();
			}
			// Comes last, after StraightenChains and the edge loop have used Z, bhr and D.
			bhg.AL(bhq);
			bhg.LL(Z);
			bhg.LL(bhr);
			bhg.LL(D);
			bhi.K();
		}

		/// <summary>
		/// Collects edges not marked by chains.H whose ends share a layout position and both
		/// satisfy chains.M, then for each copies shift, bhh.S values and grid ends from a
		/// neighbour edge onto the edge chains.W returns for its target, and spreads that shift
		/// along the chain both ways.
		/// </summary>
		private void StraightenChains(JCR layout)
		{
			YXR candidates = new YXR();
			OEA chains = (OEA)(object)bhh.K();
			PXR edges = bhg.GA();
			while (edges.Q)
			{
				OXR edge = edges.UR;
				if (!chains.H(edge) && HasAlignedEnds(edge, layout) && chains.M(edge.Q) && chains.M(edge.P))
				{
					candidates.K(edge);
				}
				edges.P();
			}
			PXR cursor = candidates.ZA();
			while (cursor.Q)
			{
				OXR candidate = cursor.UR;
				PXR adjacent = candidate.Q.ZR();
				if (adjacent.UR != null)
				{
					if (chains.H(adjacent.UR))
					{
						adjacent.WR();
					}
					OXR sourceEdge = adjacent.UR;
					OXR sourceTwin = chains.Z(sourceEdge);
					adjacent = candidate.P.QR();
					if (adjacent.UR != null)
					{
						if (chains.H(adjacent.UR))
						{
							adjacent.WR();
						}
						OXR targetEdge = adjacent.UR;
						OXR targetTwin = chains.Z(targetEdge);
						// Acts only when exactly one end node satisfies chains.S; the neighbour
						// edge at that end is the one copied from.
						if (chains.S(sourceEdge.Q) != chains.S(targetEdge.P))
						{
							if (!chains.S(sourceEdge.Q))
							{
								sourceEdge = targetEdge;
								sourceTwin = targetTwin;
							}
							chains.W(candidate.Q);
							OXR replacement = chains.W(candidate.P);
							chains.V(replacement);
							OXR replacementTwin = chains.Z(replacement);
							Z.Q(replacement, Z.G(sourceEdge));
							Z.Q(replacementTwin, Z.G(sourceEdge));
							bhh.R(replacement, bhh.S(sourceEdge));
							bhh.R(replacementTwin, bhh.S(sourceTwin));
							bhr.D(replacement, bhr.O(sourceEdge));
							D.D(replacement, D.O(sourceEdge));
							// The twin gets the same grid ends swapped.
							D.D(replacementTwin, bhr.O(sourceEdge));
							bhr.D(replacementTwin, D.O(sourceEdge));
							OXR current = replacement;
							// Walks backward while chains.J holds at the source, finding around
							// each node the edge whose twin has the same chains.W result and
							// giving both the copied shift; the next loop does the same forward.
							// Each inner search relies on such an edge existing.
							while (chains.J(current.Q))
							{
								OXR reference = chains.W(current);
								PXR around = current.Q.QR(current);
								around.WR();
								OXR next = around.UR;
								while (chains.W(chains.Z(next)) != reference)
								{
									around.WR();
									next = around.UR;
								}
								OXR nextTwin = chains.Z(next);
								Z.Q(nextTwin, Z.G(sourceEdge));
								Z.Q(next, Z.G(sourceEdge));
								current = nextTwin;
							}
							current = replacement;
							while (chains.J(current.P))
							{
								OXR reference = chains.W(current);
								PXR around = current.P.QR(current);
								around.WR();
								OXR next = around.UR;
								while (chains.W(next) != reference)
								{
									around.WR();
									next = around.UR;
								}
								OXR nextTwin = chains.Z(next);
								Z.Q(next, Z.G(sourceEdge));
								Z.Q(nextTwin, Z.G(sourceEdge));
								current = next;
							}
						}
					}
				}
				cursor.P();
			}
		}

		/// <summary>
		/// Exact equality of both layout coordinates.
		/// </summary>
		private bool HasAlignedEnds(OXR edge, JCR layout)
		{
			return layout.HL(edge.Q) == layout.HL(edge.P) && layout.NL(edge.Q) == layout.NL(edge.P);
		}

		/// <summary>
		/// -1 until R(KRR, JCR) has run.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int O()
		{
			return Q;
		}

		/// <summary>
		/// -1 until R(KRR, JCR) has run.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int G()
		{
			return P;
		}

		/// <summary>
		/// 0 until R(KRR, JCR) has run.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int K()
		{
			return H;
		}

		internal class BHA : HHA.PHA
		{
			internal VAR firstCorner;

			internal VAR secondCorner;

			internal VAR thirdCorner;

			internal VAR fourthCorner;

			public BHA()
			{
			}

			internal virtual void R(VAR node)
			{
				firstCorner = node;
			}

			internal virtual void S(VAR node)
			{
				secondCorner = node;
			}

			internal virtual void L(VAR node)
			{
				thirdCorner = node;
			}

			internal virtual void U(VAR node)
			{
				fourthCorner = node;
			}

			public virtual VAR W()
			{
				return firstCorner;
			}

			public virtual VAR M()
			{
				return secondCorner;
			}

			public virtual VAR I()
			{
				return thirdCorner;
			}

			public virtual VAR V()
			{
				return fourthCorner;
			}
		}

		/// <summary>
		/// Returns its one grid node for every corner, so corner-specific code collapses onto that
		/// node.
		/// </summary>
		internal class EHA : HHA.PHA
		{
			internal VAR node;

			internal EHA(VAR node)
			{
				this.node = node;
			}

			public virtual VAR W()
			{
				return node;
			}

			public virtual VAR M()
			{
				return node;
			}

			public virtual VAR I()
			{
				return node;
			}

			public virtual VAR V()
			{
				return node;
			}
		}

		internal interface PHA
		{
			VAR W();

			VAR M();

			VAR I();

			VAR V();
		}
	}
}
