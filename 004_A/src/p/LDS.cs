/*
 * Builds a flow network from the graph reached through u and U, then reads the solved flow back
 * onto that graph. G adds a source, a sink, a node per face, per vertex and per vertex cell, and
 * the cycle nodes around vertices; it writes arc costs into f and LDr capacity entries into h, and
 * returns the total supply drawn from the source. n passes the network to bqx.n and uses the flow
 * on the arcs kept in B, F, V, bqu, bqv and bendEdges to call U.GO on each edge and build string
 * labels in l. Those arc maps are created in G and freed at the end of n, so n has to run after G.
 * bendCellEdges is filled in G and read in n, and cZ owns it. Vertices for which U.xy holds get
 * their own node layout, and their arcs take costs from their cells.
 */
using System;

namespace p
{
	internal class LDS : ZT
	{
		/// <summary>
		/// Maps a vertex, or an edge's w end, to an Lr of LDA cells; G reads each cell's a(), b()
		/// and Y() values to set supplies and costs.
		/// </summary>
		protected ny cdu;
		/// <summary>
		/// Supplies the cost of every crossing, cycle and bend arc per edge; UnitCost, the default,
		/// returns 1 for any edge.
		/// </summary>
		protected Lc cdv;
		protected bool s;
		/// <summary>
		/// Holds the extra arc from a bend vertex's cell node to a cycle node, keyed by marked
		/// edge; G fills it and n reads and then frees it.
		/// </summary>
		private nT bendEdges;
		
		/// <summary>
		/// Maps each bend vertex to the first edge of its last cell whose a() is 0.
		/// </summary>
		private ny bendCellEdges;
		private nT customCosts;
		/// <summary>
		/// Edges that pass the L test here get the extra bend arcs; when this is null, that whole
		/// part of G and the bendKinds scan are skipped.
		/// </summary>
		private nT markedEdges;

		public LDS()
		{
			cdv = new LDS.UnitCost();
		}
		
		public virtual void a(nT d)
		{
			customCosts = d;
		}
		
		public virtual void b(nT d)
		{
			markedEdges = d;
		}
		
		public virtual void a(Lc d)
		{
			cdv = d;
		}
		
		public virtual void a(ny d)
		{
			cdu = d;
		}
		
		public virtual void a(bool d)
		{
			s = d;
		}
		
		/// <summary>
		/// The bend strings the base step writes go to the map set by a(nT) if there is one, else
		/// to a temporary map that is handed to U.A once filled and freed right after; edge costs
		/// come from cdv. bendCellEdges is created first and freed last because G and n both read it.
		/// </summary>
		public override void cZ()
		{
			c(false);
			this.bendCellEdges = u.gn();
			if (this.customCosts != null)
			{
				c(customCosts);
			}
			else
			{
				nT defaultCosts = u.gx();
				c(defaultCosts);
				U.A(defaultCosts, u.gD().X, LDT.cde);
				u.RY(defaultCosts);
			}
			u.RS(bendCellEdges);
		}
		
		protected override int G(zaldaNia.jalsaTro.Algorithms.Graph d, nT f, nx h, nD[] i, ny j, nx k)
		{
			B = u.gx();
			F = u.gx();
			V = u.gx();
			bqu = u.gx();
			bqv = u.gx();
			bendEdges = u.gx();
			nT edgeNodes = u.gx();
			// H and S are created on d and chain the cycle-node links into rings; the other arc
			// maps are edge maps from u.
			LDD faceNodes = U.ID();
			H = d.gx();
			S = d.gx();
			nD source = d.U();
			j.n(source, "S");
			nD sink = d.U();
			j.n(sink, "T");
			i[0] = source;
			i[1] = sink;
			// Sums every amount placed on a source arc; this total is G's return value.
			int supply = 0;
			nT bendKinds = u.gx();
			// For each marked edge, finds the cell at its w end whose first edge is the reverse
			// edge and records a kind from that cell's a(): 0 gives kind 1, 2 gives kind 2, and
			// any other value gives kind 0.
			if (this.markedEdges != null)
			{
				nL edgeCursor = u.gD();
				while (edgeCursor.u)
				{
					LZ edge = edgeCursor.X;
					if (this.markedEdges.L(edge))
					{
						Lr edgeCells = (Lr) this.cdu.n(edge.w);
						LZ reverse = U.xh(edge);
						LU cellCursor = edgeCells.s();
						while (cellCursor.u)
						{
							LDA cell = (LDA) cellCursor.K;
							if (cell.U().X == reverse)
							{
								if (cell.a() == 0)
								{
									bendKinds.J(edge, 1);
								}
								else if (cell.a() == 2)
								{
									bendKinds.J(edge, 2);
								}
								else
								{
									bendKinds.J(edge, 0);
								}
							}
							cellCursor.s();
						}
					}
					edgeCursor.s();
				}
			}
			ng bendVertexCursor = u.gp();
			while (((LU) bendVertexCursor).u)
			{
				nD bendVertex = bendVertexCursor.u;
				// For a bend vertex, the first and last edges of the last cell with a() of 0
				// decide how its nodes are laid out.
				if (U.xy(bendVertex))
				{
					LZ lastEdge = null;
					LZ firstEdge = null;
					Lr cells = (Lr) this.cdu.n(bendVertex);
					LU cellCursor = cells.s();
					while (cellCursor.u)
					{
						LDA cell = (LDA) cellCursor.K;
						if (cell.a() == 0)
						{
							nL cellEdges = cell.U();
							firstEdge = cellEdges.X;
							cellEdges.nK();
							lastEdge = cellEdges.X;
						}
						cellCursor.s();
					}
					if (lastEdge != null)
					{
						// Makes two nodes, one for lastEdge and one for the edge U.o().fj gives
						// after it. Whichever of them is firstEdge gets supply 2 from the source,
						// and pair[1] feeds pair[0] with capacity 1.
						nD[] pair = new nD[2];
						LZ current = lastEdge;
						int pairIndex = 0;
						while (pairIndex < 2)
						{
							pair[pairIndex] = d.U();
							edgeNodes.n(current, pair[pairIndex]);
							if (current == firstEdge)
							{
								LZ supplyEdge = d.t(source, pair[pairIndex]);
								f.n(supplyEdge, ZT.bqw);
								h.Add(new LDr(supplyEdge, 2));
								supply += 2;
							}
							current = U.o().fj(current);
							pairIndex++;
						}
						LZ link = d.t(pair[1], pair[0]);
						h.Add(new LDr(link, 1));
						bendCellEdges.n(bendVertex, firstEdge);
					}
					else
					{
						// Without such a cell, each edge at the vertex gets its own node with
						// supply 1; ends has only two slots, so a third edge here would throw
						// IndexOutOfRangeException.
						nD[] ends = new nD[2];
						int endIndex = 0;
						nL vertexEdges = bendVertex.ss();
						while (vertexEdges.u)
						{
							LZ vertexEdge = vertexEdges.X;
							ends[endIndex] = d.U();
							LZ supplyEdge = d.t(source, ends[endIndex]);
							f.n(supplyEdge, ZT.bqw);
							h.Add(new LDr(supplyEdge, 1));
							supply++;
							edgeNodes.n(vertexEdge, ends[endIndex]);
							endIndex++;
							vertexEdges.s();
						}
					}
				}
				bendVertexCursor.s();
			}
			ng vertexCursor = u.gp();
			while (((LU) vertexCursor).u)
			{
				nD vertex = vertexCursor.u;
				if (!U.xy(vertex))
				{
					nD vertexNode = d.U();
					j.n(vertexNode, "V(" + vertex + ")");
					// Starts at 4 minus vertex.E, and each cell's surplus, a() minus Y(), is taken
					// off it. Example: E of 3 and one cell with a() 2 and Y() 0 gives 1 - 2 = -1,
					// so the vertex node demands 1 from the sink while the cell node supplies 2.
					int balance = 4 - vertex.E;
					if (this.cdu != null)
					{
						Lr vertexCells = (Lr) this.cdu.n(vertex);
						LU vertexCellCursor = vertexCells.s();
						while (vertexCellCursor.u)
						{
							LDA cell = (LDA) vertexCellCursor.K;
							nD cellNode = d.U();
							// Each cell node is joined to the vertex node in both directions at
							// the cell's cost, with capacity vertex.E inward and 3 outward.
							LZ intoVertex = d.t(cellNode, vertexNode);
							f.n(intoVertex, cell.b());
							h.Add(new LDr(intoVertex, vertex.E));
							LZ outOfVertex = d.t(vertexNode, cellNode);
							f.n(outOfVertex, cell.b());
							h.Add(new LDr(outOfVertex, 3));
							int surplus = cell.a() - cell.Y();
							balance -= surplus;
							if (surplus > 0)
							{
								LZ supplyEdge = d.t(source, cellNode);
								f.n(supplyEdge, ZT.bqw);
								h.Add(new LDr(supplyEdge, surplus));
								supply += surplus;
							}
							else if (surplus < 0)
							{
								LZ demandEdge = d.t(cellNode, sink);
								f.n(demandEdge, ZT.bqw);
								h.Add(new LDr(demandEdge, -surplus));
							}
							nL cellEdges = cell.U();
							// Skips the cell's first edge, so only its remaining edges are tied to
							// the cell node. Any edge of the vertex still unmapped afterwards
							// falls back to the vertex node.
							cellEdges.s();
							while (cellEdges.u)
							{
								edgeNodes.n(cellEdges.X, cellNode);
								cellEdges.s();
							}
							vertexCellCursor.s();
						}
					}
					nL vertexEdges = vertex.ss();
					while (vertexEdges.u)
					{
						LZ vertexEdge = vertexEdges.X;
						if ((nD) edgeNodes.n(vertexEdge) == null)
						{
							edgeNodes.n(vertexEdge, vertexNode);
						}
						vertexEdges.s();
					}
					if (balance > 0)
					{
						LZ supplyEdge = d.t(source, vertexNode);
						f.n(supplyEdge, ZT.bqw);
						h.Add(new LDr(supplyEdge, balance));
						supply += balance;
					}
					if (balance < 0)
					{
						LZ demandEdge = d.t(vertexNode, sink);
						f.n(demandEdge, ZT.bqw);
						h.Add(new LDr(demandEdge, -balance));
					}
				}
				vertexCursor.s();
			}
			int faceIndex = 0;
			LDk faces = U.F();
			while (faces.u)
			{
				LDi face = faces.hd();
				nD faceNode = d.U();
				j.n(faceNode, "F(" + faceIndex++ + ")");
				// A face other than U.y() supplies 4 minus face.p().R when that value is below 4
				// and demands the excess when it is above 4; U.y() instead demands face.p().R plus
				// 4. Example: R of 3 supplies 1, R of 6 demands 2, and U.y() with R of 6 demands
				// 10.
				if (face.p().R < 4 && U.y() != face)
				{
					LZ supplyEdge = d.t(source, faceNode);
					f.n(supplyEdge, ZT.bqw);
					h.Add(new LDr(supplyEdge, 4 - face.p().R));
					supply += 4 - face.p().R;
				}
				if (face.p().R > 4 && U.y() != face)
				{
					LZ demandEdge = d.t(faceNode, sink);
					f.n(demandEdge, ZT.bqw);
					h.Add(new LDr(demandEdge, face.p().R - 4));
				}
				if (U.y() == face)
				{
					LZ outerEdge = d.t(faceNode, sink);
					f.n(outerEdge, ZT.bqw);
					h.Add(new LDr(outerEdge, face.p().R + 4));
				}
				faceNodes.Gu(face, faceNode);
				faces.s();
			}
			LDk faceCursor = U.F();
			while (faceCursor.u)
			{
				LDi face = faceCursor.hd();
				nD faceNode = (nD) faceNodes.n(face);
				nL faceEdges = face.p();
				while (faceEdges.u)
				{
					LZ faceEdge = faceEdges.X;
					// Each face edge gets a crossing arc from its face to the face of its reverse
					// edge, at cost cdv.J and capacity int.MaxValue, kept in V. The edge's node
					// feeds the face with capacity 0 when U.xP holds for the edge's b end and 3
					// otherwise, and that arc is kept in B.
					LDi opposite = U.F(U.xh(faceEdge));
					nD oppositeNode = (nD) faceNodes.n(opposite);
					LZ crossing = d.t(faceNode, oppositeNode);
					f.n(crossing, cdv.J(faceEdge));
					V.n(faceEdge, crossing);
					h.Add(new LDr(crossing, int.MaxValue));
					nD edgeNode = (nD) edgeNodes.n(faceEdge);
					LZ link = d.t(edgeNode, faceNode);
					f.n(link, ZT.bqw);
					if (U.xP(faceEdge.b))
					{
						h.Add(new LDr(link, 0));
					}
					else
					{
						h.Add(new LDr(link, 3));
					}
					B.n(faceEdge, link);
					faceEdges.s();
				}
				faceCursor.s();
			}
			nT edgeHelpers = u.gx();
			nx cycleNodes = new nx();
			ng cycleVertexCursor = u.gp();
			while (((LU) cycleVertexCursor).u)
			{
				nD cycleVertex = cycleVertexCursor.u;
				// Skips IsIgnored vertices; when D is set, only vertices whose E is above 4 get a
				// cycle. Each edge around the vertex gets a helper node with a capacity-1 arc to
				// its edge node, kept in F.
				if (!IsIgnored(cycleVertex) && (!D || cycleVertex.E > 4))
				{
					nL around = cycleVertex.ss();
					while (around.u)
					{
						LZ aroundEdge = around.X;
						nD helper = d.U();
						nD aroundNode = (nD) edgeNodes.n(aroundEdge);
						j.n(helper, "H(" + cycleVertex.Q + "," + j.n(faceNodes.n(U.F(aroundEdge))) + ")");
						edgeHelpers.n(aroundEdge, helper);
						LZ helperEdge = d.t(helper, aroundNode);
						f.n(helperEdge, ZT.bqw);
						h.Add(new LDr(helperEdge, 1));
						F.n(aroundEdge, helperEdge);
						around.s();
					}
					around.t();
					LZ next = around.X;
					LZ current = null;
					LZ previousLeft = null;
					LZ previousRight = null;
					LZ firstLeft = null;
					LZ firstRight = null;
					nx cycleGroup = new nx();
					int step = 0;
					// Runs cycleVertex.j steps, moving the cursor with ny() so that current and
					// next are neighbouring edges around the vertex.
					while (step < cycleVertex.j)
					{
						around.ny();
						current = next;
						next = around.X;
						LDi nextFace = U.F(next);
						LDi currentFace = U.F(current);
						// A left node fed from next's face and a right node fed from current's
						// face, both at cost cdv.J(current) and capacity 1, are linked to the
						// helpers of current and next.
						nD left = d.U();
						nD right = d.U();
						cycleNodes.Add(left);
						cycleNodes.Add(right);
						j.n(left, "NC-L (" + current.w + "," + cycleVertex + ")");
						j.n(right, "NC-R (" + current.w + "," + cycleVertex + ")");
						int edgeCost = cdv.J(current);
						LZ leftEdge = d.t((nD) faceNodes.n(nextFace), left);
						f.J(leftEdge, edgeCost);
						h.Add(new LDr(leftEdge, 1));
						bqv.n(current, leftEdge);
						LZ rightEdge = d.t((nD) faceNodes.n(currentFace), right);
						f.J(rightEdge, edgeCost);
						h.Add(new LDr(rightEdge, 1));
						bqu.n(current, rightEdge);
						LZ leftLink = d.t(left, (nD) edgeHelpers.n(current));
						f.n(leftLink, ZT.bqw);
						LZ rightLink = d.t(right, (nD) edgeHelpers.n(next));
						f.n(rightLink, ZT.bqw);
						// Chains the links of successive steps through S and H; after the loop the
						// first and last links are joined to close both rings.
						if (previousLeft != null)
						{
							S.n(leftLink, previousLeft);
							H.n(previousLeft, leftLink);
						}
						if (previousRight != null)
						{
							H.n(rightLink, previousRight);
							S.n(previousRight, rightLink);
						}
						previousRight = rightLink;
						previousLeft = leftLink;
						if (firstRight == null)
						{
							firstRight = previousRight;
						}
						if (firstLeft == null)
						{
							firstLeft = previousLeft;
						}
						// A single LDr of 1 is given both links, and it also goes into cycleGroup,
						// which is added to k.
						LDr pairing = new LDr(1);
						pairing.b(rightLink);
						pairing.b(leftLink);
						h.Add(pairing);
						cycleGroup.Add(pairing);
						// Adds a bend arc for a marked edge whose w end is a bend vertex. It
						// starts at the node of the edge U.o().fj gives after that vertex's
						// bendCellEdges entry and ends at the left node for kind 2 or the right
						// node for kind 1; kind 0 adds no arc.
						if (this.markedEdges != null && this.markedEdges.L(current) && U.xy(current.w))
						{
							nD bendTarget = null;
							if (bendKinds.J(current) == 2)
							{
								bendTarget = left;
							}
							else if (bendKinds.J(current) == 1)
							{
								bendTarget = right;
							}
							else if (bendKinds.J(current) != 0)
							{
								throw new System.Exception("Cannot assign kandinsky bend !!!!! " + current);
							}
							if (bendTarget != null && current != null && bendCellEdges.n(current.w) != null)
							{
								nD cellNode = (nD) edgeNodes.n(U.o().fj((LZ) bendCellEdges.n(current.w)));
								LZ bendEdge = d.t(cellNode, bendTarget);
								f.J(bendEdge, edgeCost);
								h.Add(new LDr(bendEdge, 1));
								bendEdges.n(current, bendEdge);
							}
						}
						step++;
					}
					k.Add(cycleGroup);
					S.n(firstLeft, previousLeft);
					H.n(previousLeft, firstLeft);
					H.n(firstRight, previousRight);
					S.n(previousRight, firstRight);
				}
				cycleVertexCursor.s();
			}
			ng bendNodeCursor = u.gp();
			while (((LU) bendNodeCursor).u)
			{
				nD bendNode = bendNodeCursor.u;
				if (U.xy(bendNode))
				{
					Lr cells = (Lr) this.cdu.n(bendNode);
					// Each cell of the bend vertex sets the cost of the B arc of its second edge.
					// bendCost takes the cost of the last cell with a() of 2 and stays at
					// 1073741823 when no cell has that value.
					int bendCost = 1073741823;
					LU cellCursor = cells.s();
					while (cellCursor.u)
					{
						LDA cell = (LDA) cellCursor.K;
						int cellCost = nS.l((IConvertible) cell.b());
						nL cellEdges = cell.U();
						cellEdges.s();
						LZ cellEdge = (LZ) B.n(cellEdges.X);
						f.J(cellEdge, cellCost);
						if (cell.a() == 2)
						{
							bendCost = cellCost;
						}
						cellCursor.s();
					}
					// Gives that cost to the bend arcs of the reversed edges around the bend node.
					nL nodeEdges = bendNode.ss();
					while (nodeEdges.u)
					{
						LZ bendEdge = (LZ) bendEdges.n(U.xh(nodeEdges.X));
						if (bendEdge != null)
						{
							f.J(bendEdge, bendCost);
						}
						nodeEdges.s();
					}
				}
				bendNodeCursor.s();
			}
			int cycleIndex = 0;
			while (cycleIndex < cycleNodes.Count)
			{
				nD cycleNode = (nD) cycleNodes.x(cycleIndex);
				// When a cycle node has E and j of at most 1, positive cost on P and zero cost on
				// v, its cost is moved from P to v.
				if (cycleNode.E <= 1 && cycleNode.j <= 1 && f.J(cycleNode.P) > 0 && f.J(cycleNode.v) == 0)
				{
					f.J(cycleNode.v, f.J(cycleNode.P));
					f.J(cycleNode.P, 0);
				}
				cycleIndex++;
			}
			u.RY(edgeHelpers);
			u.RY(edgeNodes);
			u.RY(bendKinds);
			return supply;
		}

		protected override double n(zaldaNia.jalsaTro.Algorithms.Graph d, int f, nT h, nD[] i, nx j, nx k, nT l, ny o)
		{
			LF watch = new LF();
			nT flow = d.gx();
			// Passes source i[0], sink i[1], the capacities h, f, the groups j and k, and the S
			// and H rings; the flow map receives each arc's amount.
			double cost = bqx.n(d, i[0], i[1], h, flow, f, j, k, S, H);
			watch.N();
			nL edges = u.gD();
			while (edges.u)
			{
				LZ edge = edges.X;
				LZ reverse = U.xh(edges.X);
				// Builds the label from the flow on the edge's right and left arcs, then the
				// crossing arcs of reverse and edge, then the left and right arcs of reverse, each
				// written through ZT.Q with a direction character; a missing arc counts as 0.
				System.Text.StringBuilder text = new System.Text.StringBuilder();
				object leftArc = bqv.n(edge);
				object rightArc = bqu.n(edge);
				int leftFlow = leftArc != null ? flow.J(leftArc) : 0;
				int rightFlow = rightArc != null ? flow.J(rightArc) : 0;
				ZT.Q(text, rightFlow, '<');
				ZT.Q(text, leftFlow, '>');
				int forwardFlow = flow.J(V.n(edge));
				int backwardFlow = flow.J(V.n(reverse));
				ZT.Q(text, backwardFlow, '>');
				ZT.Q(text, forwardFlow, '<');
				leftArc = bqv.n(reverse);
				rightArc = bqu.n(reverse);
				leftFlow = leftArc != null ? flow.J(leftArc) : 0;
				rightFlow = rightArc != null ? flow.J(rightArc) : 0;
				ZT.Q(text, leftFlow, '<');
				ZT.Q(text, rightFlow, '>');
				P += xi.M<System.Text.StringBuilder>(text, 975, 996);
				l.n(edge, rS.sZ.j<object>(text, 642, 710));
				// The value set through U.GO is the flow on the edge's B arc minus the flow on its
				// F arc, plus 1. Example: 2 and 0 give 3. When IsIgnored holds for edge.b, the F
				// arc is not read and 0 is used.
				int bendFlow = flow.J(B.n(edge));
				int helperFlow = 0;
				if (!IsIgnored(edge.b))
				{
					helperFlow = flow.J(F.n(edge));
				}
				U.GO(edge, bendFlow - helperFlow + 1);
				edges.s();
			}
			ng nodeCursor = u.gp();
			while (((LU) nodeCursor).u)
			{
				nD node = nodeCursor.u;
				// For each marked incoming edge at a bend vertex, positive flow on its bend arc is
				// added to the U.xE value of that vertex's bendCellEdges edge. The labels of
				// incoming and outgoing are then joined onto the edge after outgoing and onto its
				// reverse, and both are emptied.
				if (U.xy(node))
				{
					nL around = node.ss();
					while (around.u)
					{
						LZ incoming = U.xh(around.X);
						if (this.markedEdges.L(incoming))
						{
							LZ cellEdge = (LZ) bendCellEdges.n(node);
							LZ bendEdge = (LZ) bendEdges.n(incoming);
							if (bendEdge != null)
							{
								int bends = flow.J(bendEdge);
								if (bends > 0)
								{
									U.GO(cellEdge, U.xE(cellEdge) + bends);
									LZ outgoing = U.xh(incoming);
									string incomingLabel = (string) l.n(incoming);
									string outgoingLabel = (string) l.n(outgoing);
									nL nodeEdges = node.V(outgoing);
									nodeEdges.ny();
									LZ following = nodeEdges.X;
									LZ followingReverse = U.xh(nodeEdges.X);
									string followingLabel = (string) l.n(following);
									string followingReverseLabel = (string) l.n(followingReverse);
									l.n(following, incomingLabel + followingLabel);
									l.n(followingReverse, followingReverseLabel + outgoingLabel);
									l.n(incoming, string.Empty);
									l.n(outgoing, string.Empty);
								}
							}
						}
						around.s();
					}
				}
				nodeCursor.s();
			}
			P /= 2;
			u.RY(B);
			u.RY(F);
			u.RY(V);
			u.RY(bqu);
			u.RY(bqv);
			u.RY(bendEdges);
			// flow came from d.gx, so it is freed on d and not on u.
			d.RY(flow);
			return cost;
		}
		
		/// <summary>
		/// Holds for vertices where U.xP or U.xy is true; G gives such vertices no helper nodes and
		/// no cycle.
		/// </summary>
		private bool IsIgnored(nD d)
		{
			return U.xP(d) || U.xy(d);
		}
		protected static readonly int? e = 2;

		/// <summary>
		/// Default cost source: gives every edge a cost of 1.
		/// </summary>
		private sealed class UnitCost : gD
		{
			public override int J(object d)
			{
				return 1;
			}
		}
	}
}
